/*
 * Debug-build panel handlers that cycle levels, toggle the bot and the tutorial, set the time
 * scale, cut moves down to one or force a win. Each public handler returns at once outside a debug
 * build. The level position and the auto-play switch live in static InGameDebug fields, while the
 * two private flags flip locally on each click.
 */
using UnityEngine;

public class DebugGUI : MonoBehaviour {
    private bool botEnabled;
    private bool skipTutorial;

    void Awake() {
    }

    /// <summary>
    /// Any index below zero wraps to the last entry, and any index at or past maxLevel wraps to the
    /// first. With maxLevel 5, index 0 with modifier -1 gives 4, and index 4 with modifier +1 gives
    /// 0. The chosen levelIndices entry becomes the current level before the scene restarts.
    /// </summary>
    public void OnBtnChangeLevel(int modifier) {
        if(!Debug.isDebugBuild) return;
        int index = InGameDebug.curIndex;
        index += modifier;

        if(index < 0) index = InGameDebug.Instance.maxLevel - 1;
        if(index >= InGameDebug.Instance.maxLevel) index = 0;

        InGameDebug.curIndex = index;

        Assets.WelnoNix.GameSceneProperties.CurrentLevel = InGameDebug.Instance.levelIndices[index];
        CandyBanditGame.Instance.RestartGame();
		CandyBanditGame.Instance.RestartGame();
    }

    public void OnBtnToggleBot() {
        if(!Debug.isDebugBuild) return;
        botEnabled = !botEnabled;
        InGameDebug.AutoPlay = botEnabled;
    }

    public void OnBtnOpen() {
        if(!Debug.isDebugBuild) return;
        this.gameObject.SetActive(true);
    }

    public void OnBtnClose() {
        if(!Debug.isDebugBuild) return;
        this.gameObject.SetActive(false);
    }

    public void OnSliderTimescaleChanged(float newTimescale) {
        if(!Debug.isDebugBuild) return;
        Time.timeScale = newTimescale;
    }

    public void OnBtnExit() {
        if(!Debug.isDebugBuild) return;
        Application.LoadLevel("WorldScene");
    }

    public UnityEngine.UI.Text TutorialText;

    public void OnBtnSkipTutorial() {
        if(!Debug.isDebugBuild) return;
        skipTutorial = !skipTutorial;
        TutorialText.text = skipTutorial ? "Tutorial off" : "Tutorial on";
        TutorialManager.Instance.SkipTutorial(skipTutorial);
    }

    /// <summary>
    /// Removes moves until one is left. With 5 moves left the loop removes 4; with 0 or 1 left it
    /// does nothing before the display refreshes.
    /// </summary>
    public void OnBtnOneMove() {
        if(!Debug.isDebugBuild) return;
        var movesLeft = MovesManager.Instance.MovesLeft();
        for (int i = 0; i < movesLeft - 1; i++) {
            MovesManager.Instance.RemoveMove();
        }
        UIIngame.Instance.UIMoves.UpdateMovesLeft(MovesManager.Instance.MovesLeft());
    }

    public void OnBtnFinish() {
        if(!Debug.isDebugBuild) return;
        CandyBanditGame.Instance.CurrentScore = Match3Grid.Instance.currentLevel.TargetScore.Third;
        CandyBanditGame.Instance.TriggerEndGame();
    }
}

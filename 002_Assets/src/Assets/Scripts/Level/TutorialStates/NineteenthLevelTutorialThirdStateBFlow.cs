/*
 * Pauses the match-3 grid and spotlights the third booster slot under an overlay and a dialog.
 * Closing the dialog hides both, returns the booster to its usual parent and clears CurrentState.
 * OnExit records in PlayerPrefs that this level's tutorial was shown, turns hints back on and
 * resumes play.
 */
using UnityEngine;
using UnityEngine.UI;

public class NineteenthLevelTutorialThirdStateBFlow : ITutorialState
{
    GameObject booster;
    Button button;
    UIBooster uiBooster;

    public void OnEnter() {
        Match3Grid.Instance.PauseGame();

        // The overlay spotlights the parent of the third booster entry, and RevertBoosterParent
        // later puts that same object back.
        booster = UIIngame.Instance.UIBoosts.Boosters[2].transform.parent.gameObject;
        button = booster.GetComponentInChildren<Button>();
        uiBooster = booster.GetComponentInChildren<UIBooster>();
        
        TutorialManager.Instance.ShowUIOverlay(booster);
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_nineteen_dialogue_3_bflow"), TutorialAvatarImages.Marshall);
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.HideUIOverlay();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();
        UIIngame.Instance.RevertBoosterParent(booster);
        TutorialManager.Instance.CurrentState = null;
    }

    public void Next()
    {
        
    }

    public void OnExit() {
        // The key is built from the level number, so a level numbered 19 gives
        // "Tutorial19HasBeenShown".
        PlayerPrefs.SetString("Tutorial" + Match3Grid.Instance.currentLevel.LevelNumber + "HasBeenShown", "true");
        TutorialManager.Instance.EndTutorial();
        Match3Grid.Instance.ShowHints = true;
        Match3Grid.Instance.UnPauseGame();
    }
}

/*
 * Runs the level-complete popup. Show stores the next-level, retry and close callbacks, lets each
 * objective choose its layout through GetCurrectGameObjective, fills the header and score, blocks
 * input on the in-game canvas and starts LightUpStars. That coroutine lights each star whose
 * target is reached, plays the new-highscore animation when the score beats
 * LevelService.OldHighScore, and then adds the friends' highscore list. NextLevel and Close choose
 * an action and, when Facebook is connected and the device is online, first check HasBeatenFriend,
 * which can show a friend-beaten popup and run the action later from its callback. isAnimating
 * makes the first accepted button press the only one.
 */
using Assets.Account;
using Assets.WelnoNix;
using Assets.Scripts.MapHandling;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIGameSuccessPanel : MonoBehaviour
{
    public UIScorePanelStar Star1;
    public UIScorePanelStar Star2;
    public UIScorePanelStar Star3;

    public Text Header;
    public Text Score;
    public GameObject HighScoreObject;
    public GameObject OneObjective;
    public GameObject TwoObjectives;
    public GameObject ThreeObjectives;
    public GameObject FourObjectives;
    public GameObject BossLose;
    public GameObject InformationPanel;
    public GameObject RainbowBridge;

    public GameObject HighScoreContainer;

    public GameObject HappyEllie;
    public GameObject HappyMarshall;
    public GameObject GrumpyCandyKing;
    public GameObject ObjectContainer;

    private GameObject friendBeatenPrefab;
    private FriendBeaten friendBeaten;

    private FriendsHighScore friendsHighScore;

    private int highScore;

    private Action nextLevelAction;
    private Action retryAction;
    private Action closeAction;

    /// <summary>
    /// Chosen by NextLevel, Close or Retry and run by InvokeAction, either directly or as the
    /// friend-beaten popup's callback.
    /// </summary>
    private Action actionToInvoke;

    private List<UserLevelScore> highScores;

    private LevelHighscores levelHighScores;
    /// <summary>
    /// Computed once in Show; when false the friend check is skipped entirely.
    /// </summary>
    private bool ShowBeateFriend;
    /// <summary>
    /// Set by the first accepted NextLevel, Close or Retry; after that these calls return early.
    /// </summary>
    private bool isAnimating;

    public void Show(Action onNextLevel, Action onRetryAction = null, Action onCloseAction = null, List<IGameSuccessObjective> gameSuccessObjectives = null)
    {
        this.nextLevelAction = onNextLevel;
        this.retryAction = onRetryAction;
        this.closeAction = onCloseAction;
        gameObject.SetActive(true);

        // InformationPanel is the default layout; objectives calling GetCurrectGameObjective below
        // may hide it again.
        InformationPanel.SetActive(true);
        HappyEllie.SetActive(false);
        HappyMarshall.SetActive(false);
        GrumpyCandyKing.SetActive(false);

        // Autoplay moves on at once, but the rest of Show still runs and sets up the panel.
        if (InGameDebug.AutoPlay)
        {
            onNextLevel();
        }

        if (gameSuccessObjectives != null)
        {
            foreach (var objective in gameSuccessObjectives)
            {
                objective.SetupSuccsessPanel(this);
            }
        }

        // The stored level score hides the highscore badge only when it is strictly greater than
        // the current score; a tie keeps it visible.
        this.highScore = Account.Instance.LevelStats.GetScore(GameSceneProperties.CurrentLevel);

        // May be null, in which case HasBeatenFriend returns false.
        this.levelHighScores = LevelService.GetHighscoresByLevel(GameSceneProperties.CurrentLevel);

        if (this.highScore > CandyBanditGame.Instance.CurrentScore)
        {
            this.HighScoreObject.SetActive(false);
        }

        this.Header.text = LocalizationManager.GetFormattedString("complete_header", GameSceneProperties.CurrentLevel);
        this.Score.text = CandyBanditGame.Instance.CurrentScore.ToString();

        ShowBeateFriend = Account.Instance.Facebook.IsConnected && Application.internetReachability != NetworkReachability.NotReachable;

        // Blocks taps on the board under the popup; Retry enables the raycaster again.
        var canvas = UIIngame.Instance.Canvas.GetComponent<GraphicRaycaster>();
        canvas.enabled = false;

        HideStarParticleEffect();
        this.gameObject.SetActive(true);
        this.StartCoroutine(this.LightUpStars());
    }

    /// <summary>
    /// Flags the stars of the in-game score panel, not this panel's Star1 to Star3.
    /// </summary>
    static private void HideStarParticleEffect()
    {
        var stars = new[] { UIIngame.Instance.UIScorePanel.Star1, UIIngame.Instance.UIScorePanel.Star2, UIIngame.Instance.UIScorePanel.Star3 };
        foreach (var s in stars)
        {
            s.ShutDownParticleEffect = true;
        }
    }

    private void ShowFriendHighScores()
    {
        GameObject FriendHighScoreObject = (GameObject)Instantiate(GameLibrary.Instance.Popups["FriendsHighScoreCanvas"]);
        // After re-parenting, the scale, anchored position and size delta are reset relative to
        // HighScoreContainer.
        FriendHighScoreObject.transform.SetParent(HighScoreContainer.transform);
        FriendHighScoreObject.layer = LayerMask.NameToLayer("Default");
        FriendHighScoreObject.transform.localPosition = Vector3.one;
        RectTransform rectTransform = FriendHighScoreObject.GetComponent<RectTransform>();
        rectTransform.localScale = Vector3.one;
        rectTransform.anchoredPosition = Vector2.zero;
        rectTransform.sizeDelta = Vector2.zero;

        this.friendsHighScore = FriendHighScoreObject.GetComponent<FriendsHighScore>();
        this.friendsHighScore.Show(GameSceneProperties.CurrentLevel);
    }

    /// <summary>
    /// Each star is checked on its own against its target. With targets 1000/2000/3000 and a score
    /// of 2500, stars 1 and 2 light, each followed by a 0.45 s pause, and star 3 is skipped.
    /// </summary>
    private IEnumerator LightUpStars()
    {
        yield return new WaitForSeconds(0.5f);
        if (CandyBanditGame.Instance.CurrentScore >=
            Match3Grid.Instance.currentLevel.TargetScore.First)
        {
            this.Star1.Activate();

            CBAudioManager.Instance.PlaySound("ingame_star-endgame_1", 0f, 0.5f);

            yield return new WaitForSeconds(0.45f);
        }

        if (CandyBanditGame.Instance.CurrentScore >=
            Match3Grid.Instance.currentLevel.TargetScore.Second)
        {
            this.Star2.Activate();

            CBAudioManager.Instance.PlaySound("ingame_star-endgame_2", 0f, 0.5f);

            yield return new WaitForSeconds(0.45f);
        }

        if (CandyBanditGame.Instance.CurrentScore >=
            Match3Grid.Instance.currentLevel.TargetScore.Third)
        {
            this.Star3.Activate();

            CBAudioManager.Instance.PlaySound("ingame_star-endgame_3", 0f, 0.5f);
            
            yield return new WaitForSeconds(0.45f);
        }

        int myScore = CandyBanditGame.Instance.CurrentScore;
        // Compares with LevelService.OldHighScore rather than the highScore read in Show;
        // HasBeatenFriend resets that value to 0 when it runs.
        int oldHighScore = LevelService.OldHighScore;
        if (myScore > oldHighScore)
        {
            yield return new WaitForSeconds(0.25f);
            var animator = GetComponent<Animator>();
            animator.SetTrigger("ShowNewHighScore");

            CBAudioManager.Instance.PlaySound("ingame_mind-blowing", transform.position, 0f, 0.5f, 0f, false, 128);
            yield return new WaitForSeconds(0.5f);
        }

        this.ShowFriendHighScores();
    }

    public void NextLevel()
    {
        if (isAnimating)
        {
            return;
        }
        isAnimating = true;

        SweetDebug.Assert(this.nextLevelAction != null, "next level action is null");
        this.actionToInvoke = this.nextLevelAction;
        // When HasBeatenFriend shows the popup, the action runs later from its callback; otherwise
        // it runs now.
        if (!ShowBeateFriend || !this.HasBeatenFriend())
        {
            this.InvokeAction();
        }
    }

    public void Close()
    {
        if (isAnimating)
        {
            return;
        }
        // Without a close callback the press is ignored and isAnimating stays false, so other
        // buttons still work.
        if (this.closeAction != null)
        {
            isAnimating = true;
            this.actionToInvoke = this.closeAction;

            if (!ShowBeateFriend || !this.HasBeatenFriend())
            {
                this.InvokeAction();
            }
        }
    }

    /// <summary>
    /// Hides the panel at once, with no callback and no animation.
    /// </summary>
    public void CloseNoInvoke()
    {
        gameObject.SetActive(false);
    }

    public void Retry()
    {
        if (isAnimating)
        {
            return;
        }
        // Set even when there is no retry callback, so later presses stay blocked.
        isAnimating = true;

        if (this.retryAction != null)
        {
            this.actionToInvoke = this.retryAction;
            this.InvokeAction();
        }

        var canvas = UIIngame.Instance.Canvas.GetComponent<GraphicRaycaster>();
        canvas.enabled = true;

        var animator = GetComponent<Animator>();
        animator.SetTrigger("Close");
    }
    /// <summary>
    /// Meant to run at the end of the close animation to deactivate the panel.
    /// </summary>
    public void OnAnimationRemove()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true if a friend was beaten and the friend beaten popup is shown
    /// </summary>
    private bool HasBeatenFriend()
    {
        if (this.levelHighScores == null)
        {
            return false;
        }

        // Sorts best first, then drops entries scored -1; the loop runs backwards so RemoveAt does
        // not shift entries it has not checked yet.
        this.highScores = this.levelHighScores.Scores.OrderByDescending(s => s.Score).ToList();

        for (var i = this.highScores.Count - 1; i >= 0; i -= 1)
        {
            if (this.highScores[i].Score == -1)
            {
                this.highScores.RemoveAt(i);
            }
        }

        int highScore = CandyBanditGame.Instance.CurrentScore;
        int oldHighScore = LevelService.OldHighScore;

        // Resets the stored old score after reading it, so it is used once.
        LevelService.OldHighScore = 0;

        int oldPlacement = 0;
        int newPlacement = 0;

        // Gives up when there are no scores, when the old best beats the current score, or when
        // even the lowest listed score is above the current score.
        if (this.highScores.Count == 0 || oldHighScore > highScore ||
            this.highScores[this.highScores.Count - 1].Score > highScore)
        {
            return false;
        }

        // A placement is the number of listed scores at or above a value, with ties counted ahead.
        // Scores 900/700/500, old 400 and new 800 give oldPlacement 3 and newPlacement 1.
        foreach (var score in this.highScores)
        {
            if (score.Score >= oldHighScore)
            {
                oldPlacement += 1;
            }

            if (score.Score >= highScore)
            {
                newPlacement += 1;
            }
        }

        // newPlacement must be positive because highScores[newPlacement - 1] is read. The search
        // starts at index newPlacement and picks the first non-fake entry; in the example above
        // that is 700 at index 1, passed together with the 900 entry.
        if (newPlacement > 0 && newPlacement < oldPlacement)
        {
            for (var i = newPlacement; i < this.highScores.Count; i += 1)
            {
                if (!this.highScores[i].IsFake)
                {
                    this.friendBeatenPrefab = (GameObject)Instantiate(GameLibrary.Instance.Popups["FriendBeatenCanvas"]);
                    this.friendBeaten = this.friendBeatenPrefab.GetComponentInChildren<FriendBeaten>();
                    // InvokeAction becomes the popup's callback, so the chosen action runs once
                    // the popup is done while this panel is hidden without invoking anything.
                    this.friendBeaten.Init(this.highScores[newPlacement - 1], this.highScores[i], InvokeAction);
                    CloseNoInvoke();
                    return true;
                }
            }
        }

        return false;
    }

    private void InvokeAction()
    {
        this.actionToInvoke();
        var animator = GetComponent<Animator>();
        animator.SetTrigger("Close");
    }

    /// <summary>
    /// 1 to 4 show that objective layout and return it; -1 shows the information panel with
    /// "well_done" and returns null; -2 shows the boss-lose layout with the grumpy king; -3 shows
    /// the rainbow bridge but still returns BossLose without activating it. Any other value hides
    /// the four layouts, leaves InformationPanel as it was, and returns null.
    /// </summary>
    public GameObject GetCurrectGameObjective(int n)
    {
        switch (n)
        {
            case 1:
                OneObjective.SetActive(true);
                TwoObjectives.SetActive(false);
                ThreeObjectives.SetActive(false);
                FourObjectives.SetActive(false);
                InformationPanel.SetActive(false);

                return OneObjective;
            case 2:
                OneObjective.SetActive(false);
                TwoObjectives.SetActive(true);
                ThreeObjectives.SetActive(false);
                FourObjectives.SetActive(false);
                InformationPanel.SetActive(false);

                return TwoObjectives;
            case 3:
                OneObjective.SetActive(false);
                TwoObjectives.SetActive(false);
                ThreeObjectives.SetActive(true);
                FourObjectives.SetActive(false);
                InformationPanel.SetActive(false);

                return ThreeObjectives;
            case 4:
                OneObjective.SetActive(false);
                TwoObjectives.SetActive(false);
                ThreeObjectives.SetActive(false);
                FourObjectives.SetActive(true);
                InformationPanel.SetActive(false);

                return FourObjectives;
            case -1:
                OneObjective.SetActive(false);
                TwoObjectives.SetActive(false);
                ThreeObjectives.SetActive(false);
                FourObjectives.SetActive(false);
                InformationPanel.SetActive(true);
                InformationPanel.GetComponentInChildren<Text>().text = LocalizationManager.GetString("well_done");
                return null;

            case -2:
                OneObjective.SetActive(false);
                TwoObjectives.SetActive(false);
                ThreeObjectives.SetActive(false);
                FourObjectives.SetActive(false);
                InformationPanel.SetActive(false);
                GrumpyCandyKing.SetActive(true);
                BossLose.SetActive(true);
                return BossLose;
            case -3:
                OneObjective.SetActive(false);
                TwoObjectives.SetActive(false);
                ThreeObjectives.SetActive(false);
                FourObjectives.SetActive(false);
                InformationPanel.SetActive(false);
                RainbowBridge.SetActive(true);
                return BossLose;
            default:
                OneObjective.SetActive(false);
                TwoObjectives.SetActive(false);
                ThreeObjectives.SetActive(false);
                FourObjectives.SetActive(false);
                return null;
        }
    }
}

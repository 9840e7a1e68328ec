/*
 * Runs one match-three level: it fills the grid, starts the score, feedback, boost and tutorial
 * managers, and reacts to grid events. Each match picks its most recently moved tile as the
 * trigger, plays merge effects and sounds, and schedules a special piece by the size and shape of
 * the match. After each round it checks the registered success objectives first and the fail
 * reasons second, which leads either to the win panel or to a fail popup offering continue, retry
 * or exit. Most popup callbacks wait half a second in a coroutine before they act, and leaving the
 * level loads the world scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Mechanics;

public class CandyBanditGame : MonoBehaviour, ICandyBanditGame, IM3Game {

    /// <summary>
    /// Set by OnGotMatch to the tile where the match resolves and cleared on every new move; the
    /// match and combo sounds are played at its position.
    /// </summary>
    public M3BaseTile triggeringTile { get; set; }
    private M3ObjectGenerator generator;
    private IM3GridFiller gridFiller = new GravityGridFiller();
    private bool isStartingGame;
    private bool userHasMoved;
    /// <summary>
    /// Assigned in Awake, so other scripts can reach this component only after it has woken.
    /// </summary>
    public static CandyBanditGame Instance;
    public System.DateTime StartTime;
    /// <summary>
    /// Starts at 1 and goes into the level-complete and level-failed metrics; nothing in this class
    /// changes it.
    /// </summary>
    public int ContinueCount = 1;
    [HideInInspector]
    public bool RestartPauseMenu;

    /// <summary>
    /// Filled through AddFailedGameReason and checked in order after each round. It is cleared on
    /// restart, on try-again and when the ending popup closes.
    /// </summary>
    private List<IFailedGameReason> failedGameReasons = new List<IFailedGameReason>();
    public List<IGameSuccessObjective> GameSuccessObjectives = new List<IGameSuccessObjective>();

    public delegate void TestDelegate(System.Action onAction);

    public void Awake() {
        Instance = this;
    }

    public void AddFailedGameReason(IFailedGameReason failedGameReason) {
        failedGameReasons.Add(failedGameReason);
    }

    public void AddGameSuccessObjective(IGameSuccessObjective gameSuccessObjective) {
        GameSuccessObjectives.Add(gameSuccessObjective);
    }

    /// <summary>
    /// On level 14 the hints are narrowed by FindHintsOnLevelFourteen; on every other level a fresh
    /// Hint.FindHints result is returned.
    /// </summary>
    public List<List<M3BaseTile>> FindHints() {
        var v = Hint.FindHints();
        return Match3Grid.Instance.currentLevel.LevelNumber != 14 ? Hint.FindHints() : FindHintsOnLevelFourteen(v);
    }

    /// <summary>
    /// Keeps only two-tile hints that have both a ColorBomb component and a yellow object among
    /// their tiles. If no hint qualifies, the original list comes back unchanged, so narrowing
    /// never removes every hint that exists.
    /// </summary>
    public List<List<M3BaseTile>> FindHintsOnLevelFourteen(List<List<M3BaseTile>> hints) {
        var nowValidHints = new List<List<M3BaseTile>>();

        for (int i = 0; i < hints.Count; i++) {
            bool containsColorBomb = false;
            bool containsYellowCandy = false;
            bool containsTwoCandies = false;
            for (int j = 0; j < hints[i].Count; j++) {
                if (hints[i][j].currentObject.GetComponent<ColorBomb>()) {
                    containsColorBomb = true;
                }
                if (hints[i][j].currentObject.color == M3Color.YELLOW) {
                    containsYellowCandy = true;
                }
                // This flag depends only on the hint's size, so it is true for every tile of a
                // two-tile hint and false for all other hints.
                if (hints[i].Count == 2) {
                    containsTwoCandies = true;
                }
                if (containsYellowCandy && containsColorBomb && containsTwoCandies) {
                    nowValidHints.Add(hints[i]);
                }
            }
        }
        return nowValidHints.Count > 0 ? nowValidHints : hints;
    }

    /// <summary>
    /// Ignores tiles that hold no object or don't allow objects. The switch reads the grid's
    /// selectedBoost, and the boost argument is passed only to the UI.
    /// </summary>
    public void UseBoost(M3BaseTile tile, IngameBoosts boost) {
        if (tile.currentObject == null || !tile.AllowsObjects()) { return; }

        UIIngame.Instance.UIBoosts.BoostUsed(boost);
        switch(Match3Grid.Instance.selectedBoost) {
            case IngameBoosts.Tap:
                // A horizontal blast is scheduled on the tapped tile before its current object is
                // destroyed with no color.
                tile.scheduledToSpawn = GetGenerator().GetObject("HorizontalBlast");
                if(tile.currentObject) {
                    tile.currentObject.Destruct(M3Color.NONE, 1f);
                }
                break;
            default:
                break;
        }
        // Marks the grid's match check as not done, and resets the selected boost so the next tap
        // counts as a normal move.
        Match3Grid.Instance.HasDoneMatchCheck = false;
        Match3Grid.Instance.selectedBoost = IngameBoosts.None;
    }

    /// <summary>
    /// Refuses when either tile disallows objects or is empty; otherwise the outcome comes from
    /// ComboHelper.CreateCombo.
    /// </summary>
    public bool SwapTiles(M3BaseTile from, M3BaseTile to) {
        if(!from.AllowsObjects() || !to.AllowsObjects()) { return false; }
        if(from.currentObject == null || to.currentObject == null) { return false; }
        return ComboHelper.CreateCombo(from, to);
    }

    /// <summary>
    /// The grid is pre-filled before the managers start and before this component subscribes to
    /// match, round and new-move events. Each start costs the user one life, and StartTime anchors
    /// the elapsed seconds reported later in metrics.
    /// </summary>
    public void InitGame() {
        var fyller = new PreGameGridFiller();
        fyller.Fill(Match3Grid.Instance, GetGenerator());

        ScoreManager.Instance.Init();
        FeedbackManager.Instance.Init();
        CBBoostManager.Instance.Init();

        Match3Grid.Instance.GotMatch += OnGotMatch;
        Match3Grid.Instance.RoundComplete += OnRoundComplete;
        Match3Grid.Instance.NewMove += OnNewMove;

        UIPreGamePanel.Instance.Show();
        UIIngame.Instance.UIScorePanel.Show();
        TutorialManager.Instance.Init();

        UIIngame.Instance.SetLevelText(Match3Grid.Instance.currentLevel.LevelNumber);
        Assets.Account.Account.Instance.User.RemoveLife();

        MetricsManager.ProgressionLevelStarted(Match3Grid.Instance.currentLevel.LevelNumber);
        MetricsManager.UserFlowStep(Match3Grid.Instance.currentLevel.LevelNumber);
        StartTime = System.DateTime.Now;

        WorldMapProperites.LastPlayedLevel = Match3Grid.Instance.currentLevel.LevelNumber;
        WorldMapProperites.JustPlayedLevel = Match3Grid.Instance.currentLevel.LevelNumber;
    }

    void OnNewMove() {
        triggeringTile = null;
    }

    /// <summary>
    /// A win needs every objective complete, and an empty objective list counts as a win because
    /// the flag starts true. The close flag is set if any unfinished objective reports it is close.
    /// For example, with A complete and B unfinished but close, the result is complete false and
    /// close true.
    /// </summary>
    void OnRoundComplete() {
        var gameSuccessObjectivesComplete = true;
        var gameSuccessObjectivesCloseToComplete = false;
        foreach(var gameSuccessObjective in GameSuccessObjectives) {
            gameSuccessObjectivesComplete = gameSuccessObjectivesComplete && gameSuccessObjective.IsObjectiveComplete();
            gameSuccessObjectivesCloseToComplete = gameSuccessObjectivesCloseToComplete ||
                (!gameSuccessObjective.IsObjectiveComplete() && gameSuccessObjective.IsCloseToCompleteObjective());
        }

        // The win check runs before the fail reasons, so a round that both finishes the objectives
        // and triggers a fail reason ends as a win.
        if(gameSuccessObjectivesComplete) {
            Match3Grid.Instance.PauseGame();
            CBAudioManager.Instance.PlaySound("ingame_level-complete-fallingdown", 0f, 0.5f);
            CBAudioManager.Instance.PlaySound("music_winner-fanfare", Vector3.zero, 0f, 0f, 0.3f, false, 128);
            Match3Grid.Instance.EndGameInitiated();

            TriggerEndGame();

            // Convert.ToInt32 rounds the elapsed seconds to the nearest whole number, so 90.6
            // seconds is reported as 91.
            int timeInSeconds = System.Convert.ToInt32((System.DateTime.Now - StartTime).TotalSeconds);
            MetricsManager.ProgressionLevelComplete(Match3Grid.Instance.currentLevel.LevelNumber, CurrentNumberOfStars, timeInSeconds, MovesManager.Instance.MovesLeft(), ContinueCount);
            return;
        }

        // Only the first reason reporting failure is acted on; the loop returns once its popup is
        // open.
        foreach (var failedGameReason in failedGameReasons) {
            if (failedGameReason.HasFailed()) {
                Match3Grid.Instance.PauseGame();
                CBAudioManager.Instance.PlaySound("music_looser-fanfare", 0f, 0.5f);
                Match3Grid.Instance.FailedGameInitiated();
                int timeInSeconds = System.Convert.ToInt32((System.DateTime.Now - StartTime).TotalSeconds);
                MetricsManager.ProgressionLevelFailed(Match3Grid.Instance.currentLevel.LevelNumber, timeInSeconds, gameSuccessObjectivesCloseToComplete, ContinueCount);
                OpenGameFailedRetryCanvas(failedGameReason.Reason, gameSuccessObjectivesCloseToComplete);
                return;
            }
        }
    }

    /// <summary>
    /// The popup is instantiated from Resources each time. Its continue action runs ContinueGame
    /// and its close action runs CloseRetryPopUp.
    /// </summary>
    void OpenGameFailedRetryCanvas(FailGameReason reason, bool soClose) {
        GameObject gameFailedPopup = Instantiate(Resources.Load("popups/GameFailedRetryCanvas")) as GameObject;
        var ui = gameFailedPopup.GetComponent<UIGameFailedPanel>();
        ui.Show(reason, ContinueGame, CloseRetryPopUp, soClose);
    }

   

    /// <summary>
    /// The coroutine runs on the grid's MonoBehaviour and calls ShowSuccessPanel when it finishes.
    /// The debug Finish button also starts it.
    /// </summary>
    public void TriggerEndGame() {
        Match3Grid.Instance.StartCoroutine(EndGame.EndGameCoroutine(ShowSuccessPanel));
    }

    /// <summary>
    /// Progress is marked only when the finished level equals the user's current level, and the
    /// retention metric is logged only for levels up to 10. Stars and score are saved before the
    /// panel opens.
    /// </summary>
    private void ShowSuccessPanel() {
        CollectIngredientsManager.Instance.RewardCollectedIngredient();
        if (Assets.Account.Account.Instance.User.CurrentLevel == Match3Grid.Instance.currentLevel.LevelNumber) {
            WorldMapProperites.DidLevelProgress = true;
            if(Match3Grid.Instance.currentLevel.LevelNumber <= 10) {
                MetricsManager.RetentionFinishedLevel(Match3Grid.Instance.currentLevel.LevelNumber);
            }
        }
        WorldMapProperites.DidLevelSucceed = true;
        Assets.Account.Account.Instance.LevelStats.UpdateLevel(Match3Grid.Instance.currentLevel.LevelNumber, CurrentNumberOfStars, CurrentScore);
        var gameFailedPopup = UIIngame.Instance.LevelWonCanvas.GetComponent<UIGameSuccessPanel>();
        var ui = gameFailedPopup.GetComponent<UIGameSuccessPanel>();

        // In auto-play the panel gets NextLevel as its first action, so the bot moves from level
        // to level. Otherwise levels 16 and up log a rating event, and if a prompt is due, each
        // button first shows the rating prompt.
        if (InGameDebug.AutoPlay) {
            ui.Show(NextLevel, null, null, null);
        } else {
            if(Match3Grid.Instance.currentLevel.LevelNumber >= 16) {
                UniRate.Instance.LogEvent(false);
            }

            if (UniRate.Instance.ShouldPromptForRating()) {
                ui.Show(ShowRateUsAndGoToWorldMap, ShowRateUsAndRetry, ShowRateUsAndClose, GameSuccessObjectives);
            } else {
                ui.Show(GoToWorldMap, RetrySuccsededLevel, CloseSuccsededPopup, GameSuccessObjectives);
            }
        }
    }
    
    private void ShowRateUsAndRetry() {
        StartCoroutine(ShowRateUsCoroutine(RetrySuccsededLevel));
    }

    private void ShowRateUsAndClose() {
        StartCoroutine(ShowRateUsCoroutine(CloseSuccsededPopup));
    }

    private void ShowRateUsAndGoToWorldMap() {
        StartCoroutine(ShowRateUsCoroutine(GoToWorldMap));
    }

    /// <summary>
    /// Waits 0.5 s, shows the prompt, waits another 0.5 s and then looks up the RateUsPanel once. A
    /// destroyed Unity object compares equal to null, so the loop ends when that panel is
    /// destroyed. If no panel was found, onFinished runs at once.
    /// </summary>
    private IEnumerator ShowRateUsCoroutine(System.Action onFinished) {
        yield return new WaitForSeconds(0.5f);
        UniRate.Instance.ShowPrompt();
        yield return new WaitForSeconds(0.5f);
        RateUsPanel rateUsPopup = FindObjectOfType<RateUsPanel>();
        while (rateUsPopup != null)
            yield return null;
        onFinished();
    }

    void ContinueGame() {
        // The buy-moves metric is logged at once; the actual continue happens after a 0.5 s delay.
        MetricsManager.ProgressionLevelBuyMoves(Match3Grid.Instance.currentLevel.LevelNumber);
        StartCoroutine(ContinueGameDelay());
    }

    IEnumerator ContinueGameDelay() {
        yield return new WaitForSeconds(0.5f);

        // Every registered fail reason gets Continue before the grid's optional ContinueAfterFail
        // delegate runs and the game unpauses.
        foreach(var failedGameReason in failedGameReasons) {
            failedGameReason.Continue();
        }
        if (Match3Grid.Instance.ContinueAfterFail != null)
            Match3Grid.Instance.ContinueAfterFail();

        UIIngame.Instance.AvatarPanel.HideMarshall();
        var t = UIIngame.Instance.AvatarPanel.Ellie;
        // The happy trigger is set only when that avatar is active; the Marshall avatar is hidden
        // in either case.
        if(t.gameObject.activeSelf) {
            t.GetComponent<Animator>().SetTrigger("OverrideHappy");
        }
        Match3Grid.Instance.UnPauseGame();
        Match3Grid.Instance.ShowHints = true;
        // The new-moves sound plays 0.2 s after the game resumes.
        yield return new WaitForSeconds(0.2f);
        CBAudioManager.Instance.PlaySound("booster_5newmoves", 0f, 0.5f);
    }

    /// <summary>
    /// Both objective lists are emptied before the scene reload, which NextLevel and the debug
    /// level switch also go through.
    /// </summary>
    public void RestartGame() {
        failedGameReasons.Clear();
        GameSuccessObjectives.Clear();
        DebugReloadLevel();
    }

    public void CloseRetryPopUp() {
        StartCoroutine(CloseRetryPopUpDelay());
    }

    public IEnumerator CloseRetryPopUpDelay() {
        yield return new WaitForSeconds(0.5f);

        CollectIngredientsManager.Instance.ClearCollectedIngredients();
        GameObject obj = Instantiate(Resources.Load("popups/GameFailedEndingCanvas")) as GameObject;
        var gameFailedPopup = obj.GetComponent<UIGameFailedEnding>();
        // The retry action of the ending popup depends on lives: with lives left it is TryAgain,
        // and with none it is OutOfLives.
        if (Assets.Account.Account.Instance.User.Lives > 0) {
            gameFailedPopup.Show(GameSuccessObjectives, TryAgain, CloseEndingPopUp);
        } else {
            gameFailedPopup.Show(GameSuccessObjectives, OutOfLives, CloseEndingPopUp);
        }
    }

    public void OutOfLives() {
        StartCoroutine(OutOfLivesDelay());
    }

    public IEnumerator OutOfLivesDelay() {
        yield return new WaitForSeconds(0.5f);

        UIIngame.Instance.OutOfLivesUI.gameObject.SetActive(true);
        UIIngame.Instance.OutOfLivesUI.Show(Match3Grid.Instance.currentLevel.LevelNumber);
    }

    public void TryAgain() {
        StartCoroutine(TryAgainDelay());
    }


    /// <summary>
    /// Clears both lists before showing the retry UI. TryAgainPauseMenuDelay shows the same UI but
    /// keeps the lists.
    /// </summary>
    public IEnumerator TryAgainDelay() {
        yield return new WaitForSeconds(0.5f);

        failedGameReasons.Clear();
        GameSuccessObjectives.Clear();

        UIIngame.Instance.RetryUI.gameObject.SetActive(true);
        UIIngame.Instance.RetryUI.Show(true);
    }

    public void TryAgainPauseMenu() {
        StartCoroutine(TryAgainPauseMenuDelay());
    }

    public IEnumerator TryAgainPauseMenuDelay() {
        yield return new WaitForSeconds(0.5f);

        UIIngame.Instance.RetryUI.gameObject.SetActive(true);
        UIIngame.Instance.RetryUI.Show(true);
    }


    public void CloseEndingPopUp() {
        StartCoroutine(CloseEndingPopUpDelay());
    }

    /// <summary>
    /// Clears the lists and the bridge data and sets the world music to start from its loop before
    /// the world scene loads.
    /// </summary>
    public IEnumerator CloseEndingPopUpDelay() {
        yield return new WaitForSeconds(0.5f);

        failedGameReasons.Clear();
        BridgeHelper.ClearData();
        GameSuccessObjectives.Clear();
        WorldContainer.startFromLoopMusic = true;
       
        
        AsyncLevelLoader.Instance.LoadLevel("WorldScene");
    }
    /// <summary>
    /// Acts at once with no delay and sets ClosedSuccsededLevel. Unlike CloseEndingPopUpDelay, it
    /// leaves the objective lists as they are.
    /// </summary>
    public void CloseSuccsededPopup() {
        BridgeHelper.ClearData();
        WorldContainer.startFromLoopMusic = true;
        WorldMapProperites.ClosedSuccsededLevel = true;
      
        
        AsyncLevelLoader.Instance.LoadLevel("WorldScene");
    }

    /// <summary>
    /// After real progress the world map animates the avatar instead of loading the next level;
    /// otherwise it is told to load the next level.
    /// </summary>
    void GoToWorldMap() {
        if(WorldMapProperites.DidLevelProgress) {
            WorldMapProperites.AnimateAvatar = true;
            WorldMapProperites.ShouldLoadNextLevel = false;
        } else {
            WorldMapProperites.ShouldLoadNextLevel = true;
        }
        BridgeHelper.ClearData();
        WorldContainer.startFromLoopMusic = true;
       
        
        AsyncLevelLoader.Instance.LoadLevel("WorldScene");

    }

    /// <summary>
    /// Opens the retry UI at once, without the delay or the list clearing that TryAgainDelay does.
    /// </summary>
    void RetrySuccsededLevel() {
        UIIngame.Instance.RetryUI.gameObject.SetActive(true);
        UIIngame.Instance.RetryUI.Show(true);

    }

    /// <summary>
    /// A level of 144 wraps to 0 and then becomes 1, and any other level goes up by one, for
    /// example 7 becomes 8. RestartGame then reloads the scene.
    /// </summary>
    public void NextLevel() {
        if (Assets.WelnoNix.GameSceneProperties.CurrentLevel == 144) {
            Assets.WelnoNix.GameSceneProperties.CurrentLevel = 0;
        }
        Assets.WelnoNix.GameSceneProperties.CurrentLevel = Assets.WelnoNix.GameSceneProperties.CurrentLevel + 1;
        RestartGame();
    }


    public int CurrentScore { get; set; }

    /// <summary>
    /// Counts the thresholds the score has reached, with a score equal to a threshold counting.
    /// With targets 1000, 2000 and 3000 and a score of 2500, the result is 2.
    /// </summary>
    public int CurrentNumberOfStars {
        get {
            int stars = 0;
            if (Match3Grid.Instance.currentLevel.TargetScore.First <= CurrentScore) {
                stars++;
            }
            if (Match3Grid.Instance.currentLevel.TargetScore.Second <= CurrentScore) {
                stars++;
            }
            if (Match3Grid.Instance.currentLevel.TargetScore.Third <= CurrentScore) {
                stars++;
            }
            return stars;
        }
    }

    public IM3GridFiller GetGridFiller() {
        return gridFiller;
    }
    float lastMatchSound = 0;
    float lastComboSound = 0;
    /// <summary>
    /// Throttled to one sound per 0.08 s. Random.Range(1, 4) picks variant 1, 2 or 3, because the
    /// int form excludes the upper bound. It needs triggeringTile, which OnGotMatch sets first.
    /// </summary>
    private void PlayMatchSound() {
        if(Time.time - lastMatchSound < 0.08) { return; }
        lastMatchSound = Time.time;
        CBAudioManager.Instance.PlaySound(
            "ingame_3matches_" + Random.Range(1, 4), triggeringTile.transform.position, 0f, 0f, Random.Range(0f, 0.07f));
    }
    private void PlayComboSound() {
        if(Time.time - lastComboSound < 0.08) { return; }
        lastComboSound = Time.time;
        CBAudioManager.Instance.PlaySound("ingame_combo", triggeringTile.transform.position, 0, 0.5f);
    }

    /// <summary>
    /// The trigger tile is the one whose object has the largest LastMoved. For values 1.2, 3.4 and
    /// 0 the index is 1. If no object is above 0, index stays 0 and the first tile is used.
    /// </summary>
    public void OnGotMatch(DragDirection lastDirection, List<M3BaseTile> matches) {
        float lastMoved = 0f;
        int index = 0;
        for (int i = 0; i < matches.Count; i++) {
            if(matches[i].currentObject != null && matches[i].currentObject.LastMoved > lastMoved) {
                index = i;
                lastMoved = matches[i].currentObject.LastMoved;
            }
        }
        
        triggeringTile = matches[index];

        // Do candy animation if more than 3 matches
        if (matches.Count > 3) {
            // Each other mergeable object slides toward the trigger tile and gets merge graphics
            // aimed along its offset from that tile.
            foreach (var tile in matches) {
                if (tile == triggeringTile) { continue; }
                var o = tile.currentObject;
                if (o == null || !o.CanMerge()) { continue; }

                Match3Grid.Instance.animationHandler.Move(o, tile, triggeringTile, AssignAction.DRAG, 0.75f);
                o.SetMergeGraphics((Vector2)(triggeringTile.transform.position -  o.transform.position));

            }
            //Spawn MergeCandiesParticles
            GameObject particle = CFX_SpawnSystem.GetNextObject("MergeCandiesParticle", true);
            particle.transform.position = Match3Grid.Instance.GetPositionFromTile(triggeringTile);

            PlayComboSound();
        } else {
            PlayMatchSound();
        }

        // Every tile gets its own OnMatch call with the whole match list before a special piece is
        // scheduled.
        for (int i = 0; i < matches.Count; i++) {
            matches[i].OnMatch(lastDirection, matches);
        }
        // A match of exactly 4 schedules a line blast, which is vertical unless the match is
        // horizontal. Three-tile matches schedule nothing.
        switch(matches.Count) {
            case 4:
                if(!matches.IsHorizontal()) {
                    triggeringTile.scheduledToSpawn = GetGenerator().GetObject("VerticalBlast");
                } else {
                    triggeringTile.scheduledToSpawn = GetGenerator().GetObject("HorizontalBlast");
                }

                triggeringTile.scheduledToSpawn.color = matches[0].currentObject.color;
                break;

            default:
                // The default case covers every count except 4, so this check leaves only matches
                // of 5 or more. A color bomb keeps the generator's color, while the other pieces
                // take the first matched object's color; Random.Range(0, 2) returns 0 or 1 for the
                // coin flip.
                if(matches.Count >= 4) {
                    if(matches.IsColorBomb()) {
                        triggeringTile.scheduledToSpawn = GetGenerator().GetObject("ColorBomb");
                    } else if(matches.IsLShaped() == true) {
                        triggeringTile.scheduledToSpawn = GetGenerator().GetObject("Exploding");
                        triggeringTile.scheduledToSpawn.color = matches[0].currentObject.color;
                    } else if(matches.IsTShaped() == true) {
                        triggeringTile.scheduledToSpawn = GetGenerator().GetObject("XBlast");
                        triggeringTile.scheduledToSpawn.color = matches[0].currentObject.color;
                    } else {
                        if(Random.Range(0, 2) == 1) {
                            triggeringTile.scheduledToSpawn = GetGenerator().GetObject("Exploding");
                        } else {
                            triggeringTile.scheduledToSpawn = GetGenerator().GetObject("XBlast");
                        }
                        triggeringTile.scheduledToSpawn.color = matches[0].currentObject.color;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Created on first use from the current level's seed and colors and reused after that, so the
    /// level must be loaded before the first call.
    /// </summary>
    public M3ObjectGenerator GetGenerator() {
        if(generator == null) {
            generator = new M3ObjectGenerator(Match3Grid.Instance.currentLevel.Seed, Match3Grid.Instance.currentLevel.colors.ToArray());
        }
        return generator;
    }

    /// <summary>
    /// Reloads the active scene by its index, which rebuilds this component and the rest of the
    /// level.
    /// </summary>
    private void DebugReloadLevel() {
        Application.LoadLevel(Application.loadedLevel);
    }
}

/*
 * Fills and shows the popup before a level: title, earned stars, boost slots, game-mode text and
 * icons, and a friends high-score panel. The first instance in a run fills itself in Awake,
 * stopping before it is shown, then deactivates and sets the static hasPreloaded; later instances
 * just deactivate in Awake. Each Show overload goes through FillInfo, and the static
 * lastShownLevel remembers the level for the parameterless overloads. Hide deactivates boosts,
 * clears the high score, starts the out animation and, outside the world map, loads it;
 * OnAnimationRemove finishes hiding. Play pops the popup stack and loads the match scene for
 * currentLevel.
 */
using System.Text;
using Assets.WelnoNix;
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System;
using ES2Types;
using System.Collections.Generic;
using Assets.Account;
using UI;

public class PreLevelUI : WorldPopupBase {

    public Text LevelText;
    public PreLevelStar Star1;
    public PreLevelStar Star2;
    public PreLevelStar Star3;

    public PreLevelBoostContainer[] Boosts;

    public GameObject HighScoreContainer;

    /* Game Mode Info Components */
    public Text InfoText;
    public Transform CollectCandyIcons;
    public Transform DefeatBossIcons;
    public Transform BuildBridgeIcons;
    public Transform DigDugIcons;
    public Transform RemoveToffeeIcons;

    public GameObject PlayButton;

    // Tutorial
    public GameObject TutorialOverlay;
    public UITutorialDialog TutorialDialog; //gui part
    public GameObject TutorialPointer;

    private int currentLevel;

    private List<IngameBoosts> pregameBoosts;

    
    /// <summary>
    /// Static and assigned only in GetCurrentGameMode, so outside the world map the text and icons
    /// use the mode last stored there, or the default branch if none.
    /// </summary>
    static string currentGameModeName;
    private bool isWorldMap;

    /// <summary>
    /// Starts at 1 and is updated only by Show(int).
    /// </summary>
    private static int lastShownLevel = 1;

    public Transform FriendHighScorePlanel;
    private FriendsHighScore friendHighScoreObject;

    private static bool hasPreloaded = false;

    void Awake()
    {
        if (Application.loadedLevelName == "WorldScene")
        {
            isWorldMap = true;
        }

        if (!hasPreloaded)
        {
            StartCoroutine(preload());
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills with the high score hidden, waits for a fixed update and the end of the frame, then
    /// deactivates and marks preloading done.
    /// </summary>
    IEnumerator preload()
    {
        FillInfo(Account.Instance.User.CurrentLevel, true);
        yield return new WaitForFixedUpdate();
        yield return new WaitForEndOfFrame();
        this.gameObject.SetActive(false);
        hasPreloaded = true;
    }

    public override bool Show()
    {
        return Show(lastShownLevel);
    }

    /// <summary>
    /// Invoke finds the method by name and calls it after the delay in seconds.
    /// </summary>
    public void ShowDelayed(float delay)
    {
        Invoke("Show", delay);
    }

    /// <summary>
    /// Reuses lastShownLevel without changing it; the flag is passed as FillInfo's hideHighscore.
    /// </summary>
    public void Show(bool hideInvite)
    {
        FillInfo(lastShownLevel, hideInvite);
    }

    public bool Show(int levelNumber)
    {
        lastShownLevel = levelNumber;
        FillInfo(levelNumber);
        return true;
    }

    private void FillInfo(int levelNumber, bool hideHighscore = false) {
        CBAudioManager.Instance.PlaySound("general_popup");

        // All stars are hidden first, so levels above the user's current level show none.
        Star1.Hide();
        Star2.Hide();
        Star3.Hide();

        
        LevelInfo level = new LevelInfo(levelNumber);
        currentLevel = levelNumber;
        LevelText.text = LocalizationManager.GetFormattedString("preLevel_level",levelNumber);
        if (Debug.isDebugBuild)
        {
            LevelText.text += "."+Account.Instance.User.ABVariant();
        }

        if (levelNumber <= Account.Instance.User.CurrentLevel) {
            SetNumberOfStars(level.Score.Stars);
        }

        SetupBoosts(level.Boosters);

        // has to preload early for some reason
        if (!hasPreloaded)
        {
            // During preload this return leaves stars and boosts filled but the popup unshown,
            // with no mode info or high score.
            return;
        }

        if (isWorldMap)
        {
            GetCurrentGameMode();
        }
        else {
            ShowLevelInfoText();
            ShowLevelInfoIcons();
        }
        
        base.Show();

        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            TutorialManager.Instance.SecondaryMechanicTutorialNext();
        }

        foreach (PreLevelBoostContainer containter in Boosts) {
            containter.OnPreleveLoaded();
        }

        if (!hideHighscore)
        {
            StartCoroutine(LoadHighScoreCanvas());
        }
        else
        {
            FriendHighScorePlanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Waits 0.5 s, then creates the high-score canvas under HighScoreContainer. Zero
    /// anchoredPosition and sizeDelta make it fill its anchors. FillInfo passes no argument, so
    /// hideInvite is false.
    /// </summary>
    IEnumerator LoadHighScoreCanvas(bool hideInvite = false)
    {
        {
            yield return new WaitForSeconds(0.5f);
            GameObject obj = (GameObject)GameObject.Instantiate(GameLibrary.Instance.Popups["FriendsHighScoreCanvas"]);
            obj.transform.SetParent(HighScoreContainer.transform);
            obj.layer = LayerMask.NameToLayer("Default");
            obj.transform.localPosition = Vector3.one;
            RectTransform rectTrans = obj.GetComponent<RectTransform>();
            rectTrans.localScale = Vector3.one;
            rectTrans.anchoredPosition = Vector2.zero;
            rectTrans.sizeDelta = Vector2.zero;

            friendHighScoreObject = obj.GetComponent<FriendsHighScore>();
            friendHighScoreObject.HideInvite = hideInvite;
            friendHighScoreObject.Show(currentLevel);
        }
    }

    private void GetCurrentGameMode() {
        // Finds the child World_N under WorldContainer, where N is the world number for
        // currentLevel.
        World world = GameObject.Find("WorldContainer").transform.FindChild("World_" + WorldMediator.GetWorldForLevel(currentLevel)).GetComponent<World>();
        currentGameModeName = world.GetGameModeFromLevel(currentLevel);

        ShowLevelInfoText();
        ShowLevelInfoIcons();
    }

    private void ShowLevelInfoText() {
        InfoText.gameObject.SetActive(true);

        RectTransform infoTextTransform = InfoText.GetComponent<RectTransform>();
        // Default x offset is 22; boss mode resets it to 0.
        infoTextTransform.anchoredPosition = new Vector2(22, infoTextTransform.anchoredPosition.y);

        switch (currentGameModeName) {
            case "CollectCandyMode":
                InfoText.text = LocalizationManager.GetString("preLevel_game_mode_info_collect_candy_mode");
                break;
            case "BossMode":
                InfoText.text = LocalizationManager.GetString("preLevel_game_mode_info_boss_mode");
                infoTextTransform.anchoredPosition = new Vector2(0, infoTextTransform.anchoredPosition.y);
                break;
            case "BuildBridgeMode":
                InfoText.text = LocalizationManager.GetString("preLevel_game_mode_info_build_bridge_mode");
                break;
            case "DigDug":
                InfoText.text = LocalizationManager.GetString("preLevel_game_mode_info_digdug_mode");
                break;
            case "RemoveToffee":
                InfoText.text = LocalizationManager.GetString("preLevel_game_mode_info_toffee_mode");
                break;
            // Unknown modes hide the text.
            default:
                InfoText.gameObject.SetActive(false);
                InfoText.text = LocalizationManager.GetString("preLevel_game_mode_info_collect_candy_mode");
                break;
        }
        // Variant "b" overrides the text for level 1.
        if (Account.Instance.User.ABVariant()=="b" && currentLevel==1)
        {
            InfoText.gameObject.SetActive(true);
            InfoText.text=LocalizationManager.GetString("preLevel_game_mode_level1_special");
        }
    }

    private void ShowLevelInfoIcons() {
        switch (currentGameModeName) {
            case "CollectCandyMode":
                CollectCandyIcons.gameObject.SetActive(true);
                DefeatBossIcons.gameObject.SetActive(false);
                BuildBridgeIcons.gameObject.SetActive(false);
                DigDugIcons.gameObject.SetActive(false);
                RemoveToffeeIcons.gameObject.SetActive(false);
                break;
            case "BossMode":
                CollectCandyIcons.gameObject.SetActive(false);
                DefeatBossIcons.gameObject.SetActive(true);
                BuildBridgeIcons.gameObject.SetActive(false);
                DigDugIcons.gameObject.SetActive(false);
                RemoveToffeeIcons.gameObject.SetActive(false);
                break;
            case "BuildBridgeMode":
                CollectCandyIcons.gameObject.SetActive(false);
                DefeatBossIcons.gameObject.SetActive(false);
                BuildBridgeIcons.gameObject.SetActive(true);
                DigDugIcons.gameObject.SetActive(false);
                RemoveToffeeIcons.gameObject.SetActive(false);
                break;
            case "DigDug":
                CollectCandyIcons.gameObject.SetActive(false);
                DefeatBossIcons.gameObject.SetActive(false);
                BuildBridgeIcons.gameObject.SetActive(false);
                DigDugIcons.gameObject.SetActive(true);
                RemoveToffeeIcons.gameObject.SetActive(false);
                break;
            case "RemoveToffee":
                CollectCandyIcons.gameObject.SetActive(false);
                DefeatBossIcons.gameObject.SetActive(false);
                BuildBridgeIcons.gameObject.SetActive(false);
                DigDugIcons.gameObject.SetActive(false);
                RemoveToffeeIcons.gameObject.SetActive(true);
                break;
            // Unknown modes hide three icon groups and leave DigDug and RemoveToffee icons as they
            // were.
            default:
                CollectCandyIcons.gameObject.SetActive(false);
                DefeatBossIcons.gameObject.SetActive(false);
                BuildBridgeIcons.gameObject.SetActive(false);
                break;
        }
    }

    public override void Hide()
    {
        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            TutorialManager.Instance.SecondaryMechanicTutorialNext();
        }

        // Removes the high-score canvas so the next show creates a fresh one.
        foreach (Transform child in HighScoreContainer.transform)
        {
            Destroy(child.gameObject);
        }

        GetComponent<Animator>().SetTrigger("pre_level_out");

        foreach (PreLevelBoostContainer b in Boosts) {
            // Empty slots are skipped; every other slot is deactivated.
            if (b.IngameBoost == IngameBoosts.None) {
                continue;
            }
            b.Deactivate();
            if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
            {
                b.SwitchAnimatorControler();
            }
        }

        // Outside the world map, hiding returns there unless RestartPauseMenu is set; the flag is
        // cleared afterwards in either case.
        if (!isWorldMap && !CandyBanditGame.Instance.RestartPauseMenu)
        {
            WorldMapProperites.ShouldLoadSameLevel = false;
            WorldContainer.startFromLoopMusic = true;
            AsyncLevelLoader.Instance.LoadLevel("WorldScene");
        }

        if (!isWorldMap)
            CandyBanditGame.Instance.RestartPauseMenu = false;
    }

    public override void OnAnimationRemove()
    {
        base.Hide();
    }

    public void Play()
    {
        if (isWorldMap && TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            TutorialManager.Instance.SecondaryMechanicTutorialNext();
        }

        CBPopupStack.Instance.Pop();
        CBAudioManager.Instance.PlaySound("worldmap_level-start");

        // Set before the load so the match scene knows which level to start.
        GameSceneProperties.CurrentLevel = currentLevel;
        AsyncLevelLoader.Instance.LoadLevel("Match3Scene");

        if (!isWorldMap && CandyBanditGame.Instance.RestartPauseMenu)
        {
            CandyBanditGame.Instance.RestartPauseMenu = false;
        }
    }

    /// <summary>
    /// E.g. 2 stars shows Star1 and Star2 and leaves Star3 hidden.
    /// </summary>
    private void SetNumberOfStars(int numStars) {
        if (numStars >= 1) {
            this.Star1.Show();
        }
        if (numStars >= 2) {
            this.Star2.Show();
        }
        if (numStars >= 3) {
            this.Star3.Show();
        }
    }

    /// <summary>
    /// Keeps the level's non-ingame boosts and appends the three defaults when fewer than 3 remain,
    /// e.g. [B] becomes [B, TwoExtraMoves, CherryBomb, ColorBomb]. Slots fill in order up to
    /// Boosts.Length. A slot gets its boost only when it is unlocked at or below currentLevel and
    /// currentLevel is above 13; otherwise it gets None, so levels 1 to 13 show no boosts.
    /// </summary>
    private void SetupBoosts(List<IngameBoosts> boosts) {

        //Remove ingame ones
        this.pregameBoosts = new List<IngameBoosts>();
        foreach (IngameBoosts b in boosts) {
            if (!CBBoostManager.Instance.IsIngameBoost(b)) {
                this.pregameBoosts.Add(b);
            }
        }
        //Add the default boosts if we dont have 3 boosts
        if (pregameBoosts.Count < 3) {
            this.pregameBoosts.Add(IngameBoosts.TwoExtraMoves);
            this.pregameBoosts.Add(IngameBoosts.CherryBomb);
            this.pregameBoosts.Add(IngameBoosts.ColorBomb);
        }

        for (int i = 0; i < pregameBoosts.Count && i < Boosts.Length; i++) {
            if (pregameBoosts[i].UnlockedAtLevel() <= currentLevel && currentLevel > 13)
            {
                Boosts[i].SetBoost(pregameBoosts[i]);
            }
            else {
                Boosts[i].SetBoost(IngameBoosts.None);
            }
        }
    }
}

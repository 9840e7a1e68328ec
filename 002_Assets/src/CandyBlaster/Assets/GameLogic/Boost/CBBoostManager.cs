/*
 * Runs the lifecycle of a booster in the match-3 game: arming a boost, applying it to a tapped
 * tile or at game start, consuming it from the account and resetting the shared state afterwards.
 * The state is split between the static BoostIsActive and activeBoost fields and the instance flag
 * BoostModeIsActive, and each cancel, use or deactivate path clears all three together. Init must
 * run once the grid and in-game UI exist, because it reads the current level and subscribes to
 * grid events. Update also shows a glow on the extra-moves booster while moves run low.
 */
using Assets.Account;
using UnityEngine;
using Event = ES2Types.Event;
using System.Collections; 

[AddComponentMenu("MelleRa/Boost/BoostManager")]
public class CBBoostManager : MonoBehaviour
{
    /// <summary>
    /// Per-instance flag that is kept in step with the static BoostIsActive on every set and clear
    /// path in this class.
    /// </summary>
    public bool BoostModeIsActive { get; set; }
    public static bool BoostIsActive { get; set; }
    public bool WaitWithUpdateOfBooster { get; set; }

    public bool HoldPreGameBooster { get; set; }

    /// <summary>
    /// Static, so an armed pre-game boost survives until SetupPreGameBoosts applies it;
    /// IngameBoosts.None means nothing is armed.
    /// </summary>
    private static IngameBoosts activeBoost;
    private static CBBoostManager instance;

    private GameObject glowEffect;
    private bool hideGlowEffect;
   

    public static CBBoostManager Instance
    {
        get
        {
            // Unity's bool conversion is false for a destroyed component as well as for null, so a
            // destroyed manager is replaced by a fresh GameObject.
            if (!instance)
            {
                var boostManager = new GameObject("BoostManager");
                instance = boostManager.AddComponent<CBBoostManager>();
            }

            return instance;
        }
    }


    void Update() {
        // Shows the glow once fewer than 5 moves remain, the game is not paused, no glow exists
        // yet and end-game has not hidden it.
        if (Application.loadedLevelName == "Match3Scene" && MovesManager.Instance.MovesLeft() < 5
            && !Match3Grid.Instance.IsPaused()
            && glowEffect == null
            && hideGlowEffect == false) {
            LightUpGlowEffect(IngameBoosts.ExtraMoves);
        }
        if (Application.loadedLevelName == "Match3Scene") {
            // The glow is removed again once moves reach 5 or more, the grid pauses, or EndGame is
            // invoking.
            if (MovesManager.Instance.MovesLeft() >= 5 || Match3Grid.Instance.IsPaused() || EndGame.IsInvoking ) {
                if (glowEffect != null) {                    
                    TurnOffGlowEffect();
                }
            }
        }
    }

    public void Awake()
    {
        // While a tutorial runs, HoldPreGameBooster stays true; it is cleared again when the
        // tutorial ends.
        TutorialManager.Instance.TutorialStarted += HoldPreGameBoosterInstantiation;
        TutorialManager.Instance.TutorialEnded += UnHoldPreGameBoosterInstantiation;
    }

    void HoldPreGameBoosterInstantiation() {
        HoldPreGameBooster = true;
    }
    void UnHoldPreGameBoosterInstantiation() {
        HoldPreGameBooster = false;
    }

    void SetupBoosts() {
        UIIngame.Instance.UIBoosts.AddBoost(Match3Grid.Instance.currentLevel.boosts);

    }

    internal void Init()
    {
        BoostManager.Refresh();
        SetupBoosts();
        // Registers the level's boosts with the UI before the pre-game coroutine runs, so
        // DeactivateBooster at its end finds the matching UI booster.
        StartCoroutine(SetupPreGameBoosts());

        Match3Grid.Instance.EndGameStarted += OnEndgameStarted;
        Match3Grid.Instance.GameStarted += OnGameStarted;
    }
		
    void OnGameStarted() {
        hideGlowEffect = false;
    }

    void OnEndgameStarted() {
        hideGlowEffect = true;
        TurnOffGlowEffect();
    }

    IEnumerator SetupPreGameBoosts() {
        // Only pre-game boosts pass this check; Tap, Swap, ExtraMoves and Cross are applied later
        // through HandelBoost or ActivateBoost.
        if (!BoostIsActive || IsIngameBoost(activeBoost))
        {
            yield break;
        }

        UIPreGamePanel script = FindObjectOfType(typeof(UIPreGamePanel)) as UIPreGamePanel;
        GameObject gameObj = null;

        if (script != null) {
            gameObj = script.gameObject;
        }

        if(gameObj) {
            // Waits frame by frame while the pre-game panel is still shown, so the boost takes
            // effect only after the panel closes.
            while (gameObj.activeSelf) {
                yield return null;
            }
        }

        BoostHelper.HandelPreGameBoost(activeBoost);
        DeactiveateClickedBooster();
        BoostIsActive = false;
        BoostModeIsActive = false;
        UIIngame.Instance.UIBoosts.DeactivateBooster(activeBoost);
        activeBoost = IngameBoosts.None;
        BoostHelper.ClearBoost();
    }

    public bool IsIngameBoost(IngameBoosts boost) {        
        return  boost == IngameBoosts.Tap || boost == IngameBoosts.Swap || boost == IngameBoosts.ExtraMoves || boost == IngameBoosts.Cross;
    }

    public void ActivateBoost(IngameBoosts boostType)
    {
        // Switching from one armed pre-game boost to a different one first turns off the old
        // boost's container.
        if (BoostIsActive && activeBoost != boostType && !IsIngameBoost(activeBoost))
        {
            DeactivateOldPreGameBoost(activeBoost);
        }

        // Extra moves take effect at once; every other boost type is only armed here and waits for
        // a tile tap or game start.
        if (boostType == IngameBoosts.ExtraMoves) {
            StartCoroutine (ActivateExtraMoves (boostType));
        } else {		
            BoostIsActive = true;
            BoostModeIsActive = true;
            activeBoost = boostType;
        }
    }

    public void DeactivateBoost()
    {
        BoostIsActive = false;
        BoostModeIsActive = false;
        activeBoost = IngameBoosts.None;
    }

	public void DeactivateOldPreGameBoost(IngameBoosts boostType) {
		// Searches every PreLevelBoostContainer in the scene and clears the shared state for each
		// one that matches boostType.
		PreLevelBoostContainer[] containers = FindObjectsOfType<PreLevelBoostContainer>();
		foreach (PreLevelBoostContainer cont in containers) {
			if (cont.IngameBoost == boostType) {
				BoostIsActive = false;
				BoostModeIsActive = false;
				activeBoost = IngameBoosts.None;
				cont.Deactivate();
			}
		}
	}

    IEnumerator ActivateExtraMoves(IngameBoosts boostType) {
        CBAudioManager.Instance.PlaySound ("booster_5newmoves", 0, 0.5f);       
        DeactiveateClickedBooster ();
        Match3Grid.Instance.PauseGame ();
        Account.Instance.User.ConsumeBoost (boostType.Id());
        UIIngame.Instance.UIBoosts.DeactivateBooster (boostType);
        // Adds one move five times at 0.2 s intervals, so the game stays paused for about a second
        // and gains 5 moves.
        for (int i = 0; i < 5; i++) {
            MovesManager.Instance.UpdateMovesLeft (1);
            yield return new WaitForSeconds(0.2f);
        }
        Match3Grid.Instance.UnPauseGame ();
    }

    public void HandelBoost(M3BaseTile tile)
    {
        // During a tutorial lockdown, only the allowed tile may receive the boost, and using it
        // closes the tutorial overlays.
        if (Match3Grid.Instance.GridInput.isLockedDown) {
            if (tile != Match3Grid.Instance.GridInput.allowedTileOne) {
                return;
            } else {
                ShutDownSpecificTutorialStuff();
            }
        }

        // Cancels the boost on an empty or indestructible tile; a Swap boost is the one exception
        // and may target a BridgePart.
        if (tile == null || !tile.currentObject || (!tile.currentObject.IsDestructable() && !(activeBoost == IngameBoosts.Swap && tile.currentObject is BridgePart)))
        {
            BoostIsActive = false;
            BoostModeIsActive = false;
            UIIngame.Instance.UIBoosts.DeactivateBooster(activeBoost);
            activeBoost = IngameBoosts.None;
            BoostHelper.ClearBoost();
            return;
        }

        if (BoostIsActive)
        {
            BoostHelper.HandelIngameBoost(activeBoost, tile);
        }
    }

    private void ShutDownSpecificTutorialStuff() {
        TutorialManager.Instance.HideUIOverlay();
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.HideAll();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTopRight.Hide();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
        UIIngame.Instance.UiTutorialPanel.FingerPointer.SetActive(false);
    }

    public void CancelBoost()
    {
        CBAudioManager.Instance.PlaySound("ingame_nomatch", gameObject.transform, 0, 0.5f, 0.15f);
        DeactiveateClickedBooster();
        BoostIsActive = false;
        BoostModeIsActive = false;
        UIIngame.Instance.UIBoosts.DeactivateBooster(activeBoost);
        activeBoost = IngameBoosts.None;
        BoostHelper.ClearBoost();
    }

    public void UsedBoost()
    {
        DeactiveateClickedBooster();
        BoostIsActive = false;
        BoostModeIsActive = false;
        // The account is charged before activeBoost is reset, because the boost id is read from
        // activeBoost.
        Account.Instance.User.ConsumeBoost(activeBoost.Id());
        UIIngame.Instance.UIBoosts.BoostUsed(activeBoost);
        activeBoost = IngameBoosts.None;
        Match3Grid.Instance.UseBoost();
    }

    public int GetAmountOfBoosts(IngameBoosts boostType)
    {
        return (int)Account.Instance.User.GetBoostCount(boostType.Id());
    }

    public void LightUpGlowEffect(IngameBoosts boost) {
        foreach (var booster in UIIngame.Instance.UIBoosts.Boosters) {
            if (booster.IngameBoost == boost) {
                // Every booster that matches gets a particle instance, but glowEffect keeps only
                // the last one created.
                glowEffect = Instantiate (Resources.Load ("effects/ExtraMoveBoosterParticles"), booster.gameObject.transform.position + Vector3.back * 5, Quaternion.identity) as GameObject;
                glowEffect.transform.parent = booster.gameObject.transform;
                glowEffect.name = "GlowEffect";
                glowEffect.transform.localPosition = new Vector3 (0, 0, -200);

            }
        }
    }

    public void TurnOffGlowEffect() {
        if (glowEffect != null) {
            // Destroy completes at the end of the frame, and Unity's == null check on glowEffect
            // turns true afterwards, which lets Update create a new glow later.
            Destroy (glowEffect);
        }
    }

    private void DeactiveateClickedBooster() {
        foreach (var booster in UIIngame.Instance.UIBoosts.Boosters) {
            if (booster.IngameBoost == activeBoost) {
                booster.isClicked = false;
            }
        }
    }

    public IngameBoosts NewBoosterUnlocked() {
        foreach (IngameBoosts boost in System.Enum.GetValues(typeof(IngameBoosts))) {
            // Skips an enum member only when its value is 0 and it is also one of the four in-game
            // boosts.
            if ((int)boost == 0 && IsIngameBoost(boost)) {
                continue;
            }

            // At level 1 or below, every member is skipped and the method returns None.
            if (Account.Instance.User.CurrentLevel <= 1) {
                continue;
            }

            // Returns the first enum member, in declaration order, whose unlock level equals the
            // player's current level.
            if (Account.Instance.User.CurrentLevel == boost.UnlockedAtLevel()) {
                return boost;
            }
        }
        return IngameBoosts.None;

    }
}

/*
 * Lazily created singleton that runs the tutorial state machine. Init hooks the grid's GameStarted
 * event, and OnGameStart then picks a first state from the current level number. Every transition
 * goes through the CurrentState setter, which exits the old state and enters the new one unless
 * the static skip flag is set. States call back into the helpers here to draw tile highlights, add
 * swipe arrows, show overlays, reorder the tutorial panel and raise the started and ended events.
 */
#pragma warning disable 649
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Mechanics;
using System.Collections;

public class TutorialManager : MonoBehaviour {

    /// <summary>
    /// StartTutorial and EndTutorial invoke these delegates without a null check, so each must have
    /// a handler assigned before a state calls them, or a NullReferenceException is thrown.
    /// </summary>
    public delegate void TutorialEventDelegate();
    public TutorialEventDelegate TutorialStarted { get; set; }
    public TutorialEventDelegate TutorialEnded { get; set; }
    
    public bool SecondaryMechanicTutorialIsPlaying { get; set; }
    public bool IntroductionToGameTutorialIsPlaying { get; set; }

    /// <summary>
    /// Static, so the value is shared by every instance and outlives a recreated manager; while it
    /// is true, every CurrentState assignment, including null, is ignored.
    /// </summary>
    private static bool skipTutorial;

    /// <summary>
    /// Unity's bool conversion treats a destroyed manager as missing, so a new TutorialManager
    /// GameObject is created whenever none is alive.
    /// </summary>
    public static TutorialManager Instance {
        get {
            if(!instance) {
                instance = new GameObject("TutorialManager").AddComponent<TutorialManager>();
            }
            return instance;
        }
    }

    private static TutorialManager instance;
    /// <summary>
    /// Highlight objects created by the Highlight methods; RemoveHighlight destroys them all
    /// together and empties the list.
    /// </summary>
    private List<GameObject> clippingObjects = new List<GameObject>();

    private FourthLevelTutorialInitialState fourthLevelTutorialInitialState;
    /// <summary>
    /// Kept so Update can reach the level-65 state's CountDown; it is assigned only in OnGameStart.
    /// </summary>
    private SixtyFifthLevelTutorialInitialState sixtyFifthLevelTutorialInitialState;

    /// <summary>
    /// Each call adds another subscription, so calling Init twice would run OnGameStart twice per
    /// game start.
    /// </summary>
    public void Init() {
        Match3Grid.Instance.GameStarted += OnGameStart;
    }

    private void Update() {
        // Any left-button press while the level-65 state is current zeroes its countdown.
        if(Input.GetMouseButtonDown(0) && currentState is SixtyFifthLevelTutorialInitialState) {
            sixtyFifthLevelTutorialInitialState.CountDown = 0;
        }
    }

    /// <summary>
    /// The level checks are independent ifs, and each assignment goes through the CurrentState
    /// setter. Levels 10, 19 and 33 also need their PlayerPrefs flag to be unset; for example,
    /// level 19 reads the key Tutorial19HasBeenShown with a default of false. Boolean.Parse throws
    /// if the stored string is not a boolean.
    /// </summary>
    private void OnGameStart() {
        #region FTUE System Trigger

        if (InGameDebug.AutoPlay)
        {
            return;
        }

        if (Match3Grid.Instance.currentLevel.LevelNumber == 1)
        {
            CurrentState = new FirstLevelTutorialInitialState();
        }
        if (Match3Grid.Instance.currentLevel.LevelNumber == 2)
        {
            CurrentState = new SecondLevelTutorialInitialState();
        }
        if (Match3Grid.Instance.currentLevel.LevelNumber == 4)
        {
            CurrentState = new FourthLevelTutorialInitialState();
        }
        if (Match3Grid.Instance.currentLevel.LevelNumber == 5)
        {
            CurrentState = new FifthLevelTutorialInitialState();
        }
        #region B FLOW
        if (Match3Grid.Instance.currentLevel.LevelNumber == 7)
        {
            CurrentState = new SeventhLevelTutorialInitialStateBFlow();
        }

        #region Tenth Level Match Mutant FTUE
        if (Match3Grid.Instance.currentLevel.LevelNumber == 10 && !System.Boolean.Parse(PlayerPrefs.GetString("Tutorial" + Match3Grid.Instance.currentLevel.LevelNumber + "HasBeenShown", "false")))
        {
            CurrentState = new TenthLevelTutorialInitialStateBFlow();
        }
        #endregion

        #region Twelfth Level Marshmeow FTUE

        // Both branches assign the same B-flow start state, so level 12 starts it whatever
        // ABVariant returns, although ABVariant is still evaluated.
        if (Assets.Account.Account.Instance.User.ABVariant() == "b" && Match3Grid.Instance.currentLevel.LevelNumber == 12)
        {
            CurrentState = new TwelfthLevelTutorialInitialStateBFlow();

        } else if (Match3Grid.Instance.currentLevel.LevelNumber == 12)
        {
            CurrentState = new TwelfthLevelTutorialInitialStateBFlow();
        }
        #endregion

        #region THIR TEEN LEVEL CANDY CATCH
        // Level 13 starts only when IngredientCoolDownOnLevel(13) returns false.
        if (Match3Grid.Instance.currentLevel.LevelNumber == 13 && !CollectIngredientsManager.Instance.IngredientCoolDownOnLevel(13))
        {
            CurrentState = new ThirteenthLeveTutorial();
        }
        #endregion

        #region SIXTEENTH LEVEL
        if (Match3Grid.Instance.currentLevel.LevelNumber == 15)
        {
            CurrentState = new SexteenthLevelTutorialInitialStateBFlow();
        }
        #endregion
        #region NINETEENTH LEVEL

        #region Nineteenth Level Chocolate Cascade FTUE
        if (Match3Grid.Instance.currentLevel.LevelNumber == 19 && !System.Boolean.Parse(PlayerPrefs.GetString("Tutorial" + Match3Grid.Instance.currentLevel.LevelNumber + "HasBeenShown", "false")))
        {
            CurrentState = new NineteenthLevelTutorialInitialStateBFlow();
        }
        #endregion
        #endregion
        #region TWENTY FIRST LEVEL
        if (Match3Grid.Instance.currentLevel.LevelNumber == 21)
        {
            CurrentState = new TwentyFirstLevelTutorialInitialStateBFlow();
        }
        #endregion
        #region TWENTY FOURTH LEVEL
        if (Match3Grid.Instance.currentLevel.LevelNumber == 24)
        {
            CurrentState = new TwentyFourthLevelTutorialInitialStateBFlow();
        }
        #endregion
        #region TWENTY EIGHT LEVEL
        if (Match3Grid.Instance.currentLevel.LevelNumber == 28)
        {
            CurrentState = new TwentyEightLevelTutorialInitialStateBFlow();
        }

        #endregion

        #region Thirty Third Level Candic Cane Cannon FTUE
        if (Match3Grid.Instance.currentLevel.LevelNumber == 33 && !System.Boolean.Parse(PlayerPrefs.GetString("Tutorial" + Match3Grid.Instance.currentLevel.LevelNumber + "HasBeenShown", "false")))
        {
            CurrentState = new ThirtyThirdLevelTutorialInitialStateBFlow();
        }
        #endregion

        #endregion
        #region MODAL LEVEL

        // Level 17 starts ThirtyFourthLevelTutorialInitialState.
        if(Match3Grid.Instance.currentLevel.LevelNumber == 17)
        {
            CurrentState = new ThirtyFourthLevelTutorialInitialState();
        }
        #endregion
        #region ULTRA LEVEL
        if (Match3Grid.Instance.currentLevel.LevelNumber == 65)
        {
            // The chained assignment stores the new state in the field read by Update and also
            // makes it current.
            CurrentState = sixtyFifthLevelTutorialInitialState = new SixtyFifthLevelTutorialInitialState();
        }
        #endregion

        #endregion
    }

    private ITutorialState currentState;

    public ITutorialState CurrentState {
        get {
            return currentState;
        }
        // The order is fixed: the old state's OnExit runs, then the field changes, then the new
        // state's OnEnter runs. A state that sets CurrentState from its own callback is therefore
        // exited before the next one enters, and assigning null ends the machine without entering
        // anything.
        set {

            if(skipTutorial) {
                return;
            }

            if(currentState != null)
                currentState.OnExit();

            currentState = value;

            if(currentState != null) {
                currentState.OnEnter();
            }
        }
    }

    /// <summary>
    /// Each tile's world position is projected through Camera.main to the screen, then back through
    /// the UI camera, so the clipping object sits over the tile. SetParent keeps that world
    /// position, after which local z is forced to -5 and the scale is 0.62 on every axis.
    /// </summary>
    public void HighlightTiles(List<M3BaseTile> tiles) {
        UIIngame.Instance.UiTutorialPanel.HighlightOverlay.SetActive(true);

        foreach(M3BaseTile tile in tiles) {
            Vector3 tilePosition = Camera.main.WorldToScreenPoint(tile.transform.position);
            Vector3 UITilePosition = UIIngame.Instance.UICamera.ScreenToWorldPoint(tilePosition);

            GameObject UITileHighlight = (GameObject)Instantiate(Resources.Load("UIClippingObject"), UITilePosition, Quaternion.identity);
            UITileHighlight.transform.localScale = new Vector3(0.62f, 0.62f, 0.62f);
            UITileHighlight.transform.SetParent(UIIngame.Instance.UiTutorialPanel.transform);
            UITileHighlight.transform.localPosition = new Vector3(UITileHighlight.transform.localPosition.x, UITileHighlight.transform.localPosition.y, -5);
            clippingObjects.Add(UITileHighlight);
        }
    }

    public void HighlightTeleporters(List<GameObject> teleporters) {
        UIIngame.Instance.UiTutorialPanel.HighlightOverlay.SetActive(true);

        foreach(GameObject teleporter in teleporters) {
            // This permanently sets the teleporter's own local z to 0.2 before its position is
            // projected.
            teleporter.transform.localPosition = new Vector3(teleporter.transform.localPosition.x, teleporter.transform.localPosition.y, 0.2f);
            Vector3 gameTilePosition = Camera.main.WorldToScreenPoint(teleporter.transform.position);
            Vector3 UITilePosition = UIIngame.Instance.UICamera.ScreenToWorldPoint(gameTilePosition);

            GameObject UITileHighlight = (GameObject)Instantiate(Resources.Load("UIClippingObject"), UITilePosition, Quaternion.identity);
            UITileHighlight.transform.localScale = new Vector3(0.62f, 0.19f, 0.62f);
            UITileHighlight.transform.SetParent(UIIngame.Instance.UiTutorialPanel.transform);

            // Highlights are flattened to 0.19 in y and raised 40 units when the object has a
            // TeleportOut component, or 30 units otherwise.
            UITileHighlight.transform.localPosition = teleporter.GetComponent<TeleportOut>() ?
                new Vector3(UITileHighlight.transform.localPosition.x, UITileHighlight.transform.localPosition.y + 40, -5) :
                new Vector3(UITileHighlight.transform.localPosition.x, UITileHighlight.transform.localPosition.y + 30, -5);

            clippingObjects.Add(UITileHighlight);
        }
    }

    /// <summary>
    /// Single highlight stretched to 1.09 in y and shifted 27 right and 6 up from the projected
    /// position.
    /// </summary>
    public void HighlightMinionBlob(Vector3 position) {
        UIIngame.Instance.UiTutorialPanel.HighlightOverlay.SetActive(true);

        Vector3 gameTilePosition = Camera.main.WorldToScreenPoint(position);
        Vector3 UITilePosition = UIIngame.Instance.UICamera.ScreenToWorldPoint(gameTilePosition);

        GameObject UITileHighlight = (GameObject)Instantiate(Resources.Load("UIClippingObject"), UITilePosition, Quaternion.identity);
        UITileHighlight.transform.localScale = new Vector3(0.62f, 1.09f, 0.62f);
        UITileHighlight.transform.SetParent(UIIngame.Instance.UiTutorialPanel.transform);
        UITileHighlight.transform.localPosition = new Vector3(UITileHighlight.transform.localPosition.x + 27, UITileHighlight.transform.localPosition.y + 6, -5);

        clippingObjects.Add(UITileHighlight);
    }

    /// <summary>
    /// These forwarders call Next on the current state directly, so they throw if no state is
    /// active.
    /// </summary>
    public void NextState() {
        currentState.Next();
    }

    public void ShowSecondaryMechanicTutorial() {
        CurrentState = new SecondaryMechanicTutorial();
        SecondaryMechanicTutorialIsPlaying = true;
    }

    public void SecondaryMechanicTutorialNext() {
        currentState.Next();
    }

    public void IntroductionToTheGameTutorial() {
        CurrentState = new IntroductionToGameTutorial();
    }

    public void IntroductionToTheGameTutorialNext() {
        currentState.Next();
    }

    private GameObject Avatar;

    /// <summary>
    /// The result of GameObject.Find is cached; Unity's null check makes a destroyed container
    /// trigger a new search.
    /// </summary>
    public GameObject GetAvatarContainer() {
        if(Avatar == null) {
            Avatar = GameObject.Find("AvatarContainer");
        }

        return Avatar;
    }

    /// <summary>
    /// With an empty list, this only hides the highlight overlay.
    /// </summary>
    public void RemoveHighlight() {
        foreach(GameObject clippingObject in clippingObjects) {
            Destroy(clippingObject);
        }

        clippingObjects.Clear();

        UIIngame.Instance.UiTutorialPanel.HighlightOverlay.SetActive(false);
    }

    /// <summary>
    /// The arrow is parented to the tutorial panel and returned; the caller destroys it, as the
    /// swipe states do in OnMatch.
    /// </summary>
    public UISwipeArrow AddSwipeArrow(M3BaseTile tile, DragDirection dragDirection) {
        GameObject newSwipeArrow = (GameObject)Instantiate(Resources.Load("UISwipeArrow"), Vector3.zero, Quaternion.identity);
        newSwipeArrow.transform.SetParent(UIIngame.Instance.UiTutorialPanel.transform);

        UISwipeArrow swipeArrow = newSwipeArrow.GetComponent<UISwipeArrow>();

        swipeArrow.Show(tile, dragDirection);

        return swipeArrow;
    }

    /// <summary>
    /// The tutorial panel is always excluded from the overlay, and excludeObject is added when
    /// given.
    /// </summary>
    public void ShowUIOverlay(GameObject excludeObject = null) {
        List<GameObject> ExcludeObjects = new List<GameObject> {UIIngame.Instance.UiTutorialPanel.gameObject};

        if (excludeObject != null) ExcludeObjects.Add(excludeObject);

        UIIngame.Instance.ShowOverlay(ExcludeObjects);
    }

    public void StartTutorial() {
        TutorialStarted();
    }

    public void EndTutorial() {
        TutorialEnded();
    }

    public void HideUIOverlay() {
        UIIngame.Instance.HideOverlay();
    }

    /// <summary>
    /// In Unity UI the last sibling draws on top; SetPanelAsFirstSibling reverses this when a
    /// tutorial ends.
    /// </summary>
    public void SetPanelAsLastSibling() {
        UIIngame.Instance.UiTutorialPanel.SetAsLastSibling();
    }

    public void SetPanelAsFirstSibling() {
        UIIngame.Instance.UiTutorialPanel.SetAsFirstSibling();
    }

    public void SkipTutorial(bool value) {
        skipTutorial = value;
    }

    /// <summary>
    /// Waits one second, then polls every frame for a left click. The click starts NextStateDelay,
    /// which calls Next one frame later.
    /// </summary>
    public void WaitForNextClick() {
        StartCoroutine(WaitForNextClickCoroutine());
    }

    IEnumerator WaitForNextClickCoroutine() {
        yield return new WaitForSeconds(1f);
        while(true) {
            if(Input.GetMouseButtonDown(0)) {
                StartCoroutine(NextStateDelay());
                yield break;
            }
            yield return null;
        }
    }

    IEnumerator NextStateDelay() {
        yield return null;
        // This throws if CurrentState is null when the delayed frame arrives.
        Instance.CurrentState.Next();
    }

	/// <summary>
	/// The state argument is ignored; every booster refreshes its amount.
	/// </summary>
	public void BoostIsUppdated (bool state) {
		 foreach (var t in UIIngame.Instance.UIBoosts.Boosters) {
			t.UpdateAmount ();
		}
	}
}

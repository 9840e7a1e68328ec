/*
 * Scene controller for the world-map UI, exposed through the static Instance that Awake assigns.
 * Awake hides the out-of-lives and app shelf panels, shows the daily bonus icon if due, and, when
 * a hidden-treasure trigger is stored in PlayerPrefs, opens that popup after a delay. The popup
 * methods load prefabs from Resources, parent them beside CoinsPanel, stretch them, then move
 * CoinsPanel back to the top. Update polls app shelf availability, the Escape key and the life
 * count every frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Assets.Account;
using System;
using Assets.Scripts.AssetServerSystem.Offers;

public class WorldMapUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened WorldMapUI wins. LevelButton reads
    /// PreLevelUI, OutOfLivesUI and hiddenTreasureShowing through it.
    /// </summary>
    public static WorldMapUI Instance;
    public GameObject LifePanelButton;
    public PreLevelUI PreLevelUI;
    public OutOfLivesUI OutOfLivesUI;
    public GameObject AppShelfButton;
    public GameObject AppShelfOpenPanel;
    public UITutorialPanel TutorialPanel;
    public GameObject SecondaryMechanicsButton;
    public GameObject DailyBonusIcon;
    public GameObject CoinsPanel;
    public GameObject SecondaryMechanicsPanel;
    public GameObject BottomBackDrop;
    public Camera UICamera;
    public GameObject UICanvas;
    public HiddenTreasurePopup HiddenTreasurePopup;
    /// <summary>
    /// Set by ShowHiddenTreasure; LevelButton.OnClicked ignores taps while it is true.
    /// </summary>
    public bool hiddenTreasureShowing = false;

    private Button lifePanelButtonScript;
    private DailyBonus dailyBonus;
    /// <summary>
    /// Chooses between the first-time offer and the regular buy popup in ShowBuyCoinsPopup.
    /// </summary>
    public bool HasShownFirst;

    private void Awake()
    {
        Instance = this;
        OutOfLivesUI.gameObject.SetActive(false);
        lifePanelButtonScript = LifePanelButton.GetComponent<Button>();
        AppShelfOpenPanel.SetActive(false);
        SetUpDailyBonusIcon();

        // A stored value above 0 is treated as the level number handed to
        // HiddenTreasurePopup.Open.
        if (PlayerPrefs.GetInt("hiddenTreasureTrigger", 0) > 0)
            StartCoroutine(ShowHiddenTreasure());
    }

    private IEnumerator ShowHiddenTreasure()
    {
        int level = PlayerPrefs.GetInt("hiddenTreasureTrigger", 0);

        hiddenTreasureShowing = true;

        // Scrolling is locked before the 1-second wait, so the map cannot move while the popup is
        // pending.
        WorldMediator.Instance.WorldScrollLocked = true;

        yield return new WaitForSeconds(1f);

        HiddenTreasurePopup.Open(level);

        yield return new WaitForSeconds(0.1f);

        // The trigger is cleared only after the popup opens. If the scene unloads during the 1.1 s
        // of waits, the value remains and the next Awake shows the popup again.
        PlayerPrefs.SetInt("hiddenTreasureTrigger", 0);
    }

    public void ShowUI()
    {
        UICanvas.SetActive(true);
    }

    public void HideUI()
    {
        UICanvas.SetActive(false);
    }

    private void SetUpDailyBonusIcon()
    {
        // Expects a DailyBonus object in the scene; the result is kept for ShowDailyBonus.
        dailyBonus = FindObjectOfType<DailyBonus>();
        if(dailyBonus.ShowDailyBonusIcon()) {
            ShowDailyBonusIcon();
        }
    }

    public void ShowSettings()
    {
        if (CBPopupStack.Instance.IsPopupOpen || WorldMediator.Instance.WorldScrollLocked) {
            return;
        }

        Instantiate(Resources.Load("SettingsCanvas"));
    }

	public void ShowLifePopup()
	{
		if (CBPopupStack.Instance.IsPopupOpen) {
			return;
		}

		// Passes -1 in place of a level number, unlike LevelButton, which passes its own level.
		OutOfLivesUI.Show(-1);
	}

	public void ShowCoinsPopup()
	{
		if (CBPopupStack.Instance.IsPopupOpen) {
			return;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			var connectionInfoCanvas = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
			var connectionInfo =  connectionInfoCanvas.GetComponent<ConnectionInfo>();
			connectionInfo.Show(ConnectionType.NotConnected, false, string.Empty);
			return;
		}
		ShowBuyCoinsPopup();
	}

    public GameObject ShowBuyCoinsPopup(Action callback = null)
    {
        GameObject go;

        // bool.Parse accepts only "true" or "false" (any case) and throws on other stored text.
        // For a player who has never bought gems, HasShownFirst flips on each call, so three taps
        // show the first-time offer, then the regular popup, then the offer again.
        if (bool.Parse(UserPrefs.GetString("HasBoughtGems", "false")) == false && !HasShownFirst) {
            go = (GameObject)Instantiate(Resources.Load("popups/FirstTimeOfferCanvas"));
            go.transform.SetParent(CoinsPanel.transform.parent);
            go.transform.SetAsLastSibling();
            RectTransform rtGo = go.GetComponent<RectTransform>();
            rtGo.localPosition = Vector3.zero;
            rtGo.localScale = Vector3.one;
            // With corner anchors, these offsets push each edge 5 units past the parent on every
            // side.
            rtGo.offsetMax = new Vector2(5, 5);
            rtGo.offsetMin = new Vector2(-5, -5);
            go.GetComponent<FirstTimeCoinsOfferUI>().Show(callback, false);
            HasShownFirst = true;
        } else {
            go = (GameObject)Instantiate(Resources.Load("popups/BuyCoinsCanvas"));
            go.transform.SetParent(CoinsPanel.transform.parent);
            go.transform.SetAsLastSibling();
            go.GetComponent<BuyCoinsPopup>().SetButton(CoinsPanel);
            RectTransform rtGo = go.GetComponent<RectTransform>();
            rtGo.localPosition = Vector3.zero;
            rtGo.localScale = Vector3.one;
            rtGo.offsetMax = new Vector2(5, 5);
            rtGo.offsetMin = new Vector2(-5, -5);
            // The callback reaches the regular popup only through SetPurchaseCompleteCallback, and
            // only if given.
            if(callback != null) {
                go.GetComponent<BuyCoinsPopup>().SetPurchaseCompleteCallback(callback);
            }
            HasShownFirst = false;
        }

        // Moving CoinsPanel to last sibling draws it above the newly added popup, so the coin
        // count stays visible.
        CoinsPanel.transform.SetAsLastSibling();
        return go;
    }
    /// <summary>
    /// Uses the same placement steps as ShowBuyCoinsPopup. Here the popup is shown after CoinsPanel
    /// is raised.
    /// </summary>
    public GameObject ShowFirstGemSeedPopup(Action callback = null)
    {
        GameObject go = (GameObject)Instantiate(Resources.Load("popups/FirstGemSeed"));
        go.transform.SetParent(CoinsPanel.transform.parent);
        go.transform.SetAsLastSibling();
        go.GetComponent<UIGemSeed>().SetButton(CoinsPanel);
        RectTransform rtGo = go.GetComponent<RectTransform>();
        rtGo.localPosition = Vector3.zero;
        rtGo.localScale = Vector3.one;
        rtGo.offsetMax = new Vector2(5, 5);
        rtGo.offsetMin = new Vector2(-5, -5);

        CoinsPanel.transform.SetAsLastSibling();
        go.GetComponent<UIGemSeed>().Show(callback);
        return go;
    }

    /// <summary>
    /// Same placement as ShowFirstGemSeedPopup, using the NewFriends prefab and NewFriendsUI.
    /// </summary>
    public GameObject ShowNewFriendsPopup(Action callback = null)
    {
        GameObject go = (GameObject)Instantiate(Resources.Load("popups/NewFriends"));
        go.transform.SetParent(CoinsPanel.transform.parent);
        go.transform.SetAsLastSibling();
        go.GetComponent<NewFriendsUI>().SetButton(CoinsPanel);
        RectTransform rtGo = go.GetComponent<RectTransform>();
        rtGo.localPosition = Vector3.zero;
        rtGo.localScale = Vector3.one;
        rtGo.offsetMax = new Vector2(5, 5);
        rtGo.offsetMin = new Vector2(-5, -5);

        CoinsPanel.transform.SetAsLastSibling();
        go.GetComponent<NewFriendsUI>().Show(callback);
        return go;
    }

    public void ShowDailyBonus()
    {
        DailyBonusIcon.SetActive(false);
        dailyBonus.OpenPopup();
    }

    public void Update()
    {
        AppShelfButton.SetActive(PSDKWrapper.AppShelfIsLoaded());

        // Escape returns to the main menu only when no popup is open.
        if (Input.GetKeyDown(KeyCode.Escape) && !CBPopupStack.Instance.IsPopupOpen) {
            AsyncLevelLoader.Instance.LoadLevel("MainMenu");
        }

        // Both checks write only on a change: the life button is disabled at max lives and
        // re-enabled once lives drop below max.
        if (Account.Instance.User.HasMaxLives() && lifePanelButtonScript.interactable) {
            lifePanelButtonScript.interactable = false;
        }
        if (!Account.Instance.User.HasMaxLives() && !lifePanelButtonScript.interactable) {
            lifePanelButtonScript.interactable = true;
        }
    }

    public void ShowAppShelf()
    {
        // Respects the same scroll lock that ShowHiddenTreasure sets.
        if (WorldMediator.Instance.WorldScrollLocked) {
            return;
        }
        PSDKWrapper.Instance.ShowAppShelf(AppShelfOpenPanel);
    }

    public void ShowDailyBonusIcon()
    {
        DailyBonusIcon.SetActive(true);
    }
}

/*
 * Holds references to the in-game HUD panels and publishes itself through the static Instance.
 * Awake hides most panels and ties the pause button's state to tutorial and end-game events.
 * ShowOverlay lifts chosen HUD elements above a dimming overlay by moving them under the tutorial
 * panel, and records their old parents so the Revert methods can move them back. HideOverlay only
 * hides the overlay, so reverting is a separate call. The class also spawns the pause menu,
 * returns to the world scene after a delay, and picks which coins popup to show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIIngame : MonoBehaviour
{
    public Canvas ScoreCanvas;
    public Camera UICamera;
    public UIMoves UIMoves;
    public UITargets UITargets;
    public UICollectIngredientsPanel UICollectedIngredientsPanel;
    public UILockPanel UILockPanel;
    public UIChocoPanel UIChocoPanel;
    public UIVillagersPanel UIVillagerPanel;
    public UIBoosts UIBoosts;
    public UIBosses UIBosses;
    public UIGameInfoPanel UIGameInfoPanel;
    public UIScorePanel UIScorePanel;
    public UITutorialPanel UiTutorialPanel;
    public UIBuildBridgePanel UIBuildBridgePanel;
    public GameObject UIOverlay;
    public UIMinionPanel UIMinionPanel;
    public UICollectIngredientsPanel UICollectIngredientsPanel;
    public GameObject LevelWonCanvas;
    public Text LevelText;
    public GameObject PauseButton;
    public AvatarPanel AvatarPanel;
    public Transform AvatarPosition;
    public GameObject Canvas;
    public Transform BossCastPosition;
    public Transform PregameBoosterSpawnPoint;
    public UIDigDugPanel UIDigDugPanel;
    public PreLevelUI RetryUI;
    public OutOfLivesUI OutOfLivesUI;

    /// <summary>
    /// Assigned in Awake, so it is null until this object wakes; other scripts reach the HUD
    /// through it.
    /// </summary>
    public static UIIngame Instance;

    private GameObject targetPanelParent;
    private GameObject bridgePanelParent;
    private GameObject movesPanelParent;
    private GameObject BoosterParent;
    private GameObject HealthBarParent;

    /// <summary>
    /// Set after the first-time coins offer is shown and cleared by the regular popup. While no gem
    /// purchase is recorded, calls therefore alternate between the two popups.
    /// </summary>
    private bool HasShownFirst;

    private void Awake()
    {
        Instance = this;
        UITargets.gameObject.SetActive(false);
        UIBosses.gameObject.SetActive(false);
        UILockPanel.gameObject.SetActive(false);
        UIChocoPanel.gameObject.SetActive(false);
        UIGameInfoPanel.gameObject.SetActive(false);
        UIOverlay.gameObject.SetActive(false);
        UIBuildBridgePanel.gameObject.SetActive(false);
        UIMinionPanel.gameObject.SetActive(false);
        UICollectIngredientsPanel.gameObject.SetActive(false);
        UIDigDugPanel.gameObject.SetActive(false);
        // TutorialManager and Match3Grid must already have their Instance set when this runs. Only
        // the end of a tutorial enables the button again; the end-game event only disables it.
        TutorialManager.Instance.TutorialStarted += OnDisablePauseButton;
        TutorialManager.Instance.TutorialEnded += OnEnablePauseButton;
        Match3Grid.Instance.EndGameStarted += OnDisablePauseButton;
    }

    public void ShowOverlay(List<GameObject> excludeObjects)
    {
        // Making the overlay the last sibling draws it above its sibling panels. Each excluded
        // object is then made the last child within its own, possibly new, parent.
        UIOverlay.gameObject.transform.SetAsLastSibling();

        // Names are matched by lower-cased substring, so one object can satisfy several checks.
        // Each matching branch records its own parent and moves the object to the same tutorial
        // panel.
        foreach (GameObject exc in excludeObjects)
        {
            if (exc.name.ToLower().Contains("targetpanel"))
            {
                // The saved parent comes from UITargets rather than from exc, and
                // RevertTargetPanelParent moves UITargets itself back.
                targetPanelParent = UITargets.transform.parent.gameObject;
                exc.transform.SetParent(Instance.UiTutorialPanel.transform);
                exc.transform.SetAsLastSibling();
            }

            if (exc.name.ToLower().Contains("collectingredients"))
            {
                // This also stores the parent of UITargets in targetPanelParent, which only
                // RevertTargetPanelParent reads back.
                targetPanelParent = UITargets.transform.parent.gameObject;
                exc.transform.SetParent(Instance.UiTutorialPanel.transform);
                exc.transform.SetAsLastSibling();
            }

            if (exc.name.ToLower().Contains("buildbridge"))
            {
                bridgePanelParent = UIBuildBridgePanel.transform.parent.gameObject;
                exc.transform.SetParent(Instance.UiTutorialPanel.transform);
                exc.transform.SetAsLastSibling();
            }

            if (exc.name.ToLower().Contains("movespanel"))
            {
                movesPanelParent = UIMoves.transform.parent.gameObject;
                exc.transform.SetParent(Instance.UiTutorialPanel.transform);
                exc.transform.SetAsLastSibling();
            }

            if (exc.name.ToLower().Contains("booster"))
            {
                // Unlike the panels above, this saves the UIBoosts object itself, not its parent,
                // so RevertBoosterParent puts a booster back as a child of UIBoosts.
                BoosterParent = UIBoosts.transform.gameObject;
                exc.transform.SetParent(Instance.UiTutorialPanel.transform);
                exc.transform.SetAsLastSibling();
            }

            if (exc.name.ToLower().Contains("boss"))
            {
                // This also saves the UIBosses object itself, so a health bar goes back as its
                // direct child.
                HealthBarParent = UIBosses.transform.gameObject;
                exc.transform.SetParent(Instance.UiTutorialPanel.transform);
                exc.transform.SetAsLastSibling();
            }

            // Runs for every excluded object, matched or not. An unmatched object stays in its
            // parent but moves to the end.
            exc.transform.SetAsLastSibling();
        }

        // Turns off each full star's particle while the overlay is up. UIScorePanelStar.Update
        // turns it back on unless a tutorial is running or the effect is shut down.
        UIScorePanelStar[] stars = { UIScorePanel.Star1, UIScorePanel.Star2, UIScorePanel.Star3 };
        foreach (UIScorePanelStar star in stars)
        {
            if (star.Particles2.activeSelf)
            {
                star.Particles2.SetActive(false);
            }
        }

        UIOverlay.gameObject.SetActive(true);
    }

    /// <summary>
    /// Each Revert method does nothing until ShowOverlay has recorded the matching parent. Saved
    /// parents are never cleared, so later calls reuse the last one recorded.
    /// </summary>
    public void RevertTargetPanelParent()
    {
        if (targetPanelParent != null)
        {
            UITargets.transform.SetParent(targetPanelParent.transform);
        }
    }

    public void RevertBridgePanelParent()
    {
        if (bridgePanelParent != null)
        {
            UIBuildBridgePanel.transform.SetParent(bridgePanelParent.transform);
        }
    }

    public void RevertMovesPanelParent()
    {
        if (movesPanelParent != null)
        {
            UIMoves.transform.SetParent(movesPanelParent.transform);
        }
    }

    /// <summary>
    /// The caller supplies the booster, because only its destination parent is saved.
    /// </summary>
    public void RevertBoosterParent(GameObject booster)
    {
        if (BoosterParent != null)
        {
            booster.transform.SetParent(BoosterParent.transform);
        }
    }

    public void RevertHealthBarParent(GameObject healthBar)
    {
        if (HealthBarParent != null)
        {
            healthBar.transform.SetParent(HealthBarParent.transform);
        }
    }

    public void SetLevelText(int levelNumber)
    {
        LevelText.text = LocalizationManager.GetFormattedString("level", levelNumber);
    }

    public void HideOverlay()
    {
        UIOverlay.gameObject.SetActive(false);
    }

    public void ShowPauseMenu()
    {
        // Loads the PauseCanvas prefab from Resources and spawns a new copy on every call.
        Instantiate(Resources.Load("PauseCanvas"));
    }

    private void OnEnablePauseButton()
    {
        PauseButton.GetComponent<Button>().interactable = true;
    }

    private void OnDisablePauseButton()
    {
        PauseButton.GetComponent<Button>().interactable = false;
    }

    public void LoadScene(string sceneToLoad, float inTime)
    {
        StartCoroutine(LoadSceneDelay(sceneToLoad, inTime));
    }

    /// <summary>
    /// Waits inTime seconds of scaled game time, then tells the world scene to start its music from
    /// the loop and loads it through the async loader.
    /// </summary>
    IEnumerator LoadSceneDelay(string sceneToLoad, float inTime)
    {
        yield return new WaitForSeconds(inTime);
        WorldContainer.startFromLoopMusic = true;
        AsyncLevelLoader.Instance.LoadLevel("WorldScene");   
    }

    public void ShowBuyCoinsPopup(GameObject coinsPanel, System.Action callback)
    {
        // bool.Parse throws if the stored value is not a boolean literal. The first-time offer
        // appears only when no gem purchase is stored and it was not just shown.
        if (!bool.Parse(UserPrefs.GetString("HasBoughtGems", "false")) && !HasShownFirst)
        {
            GameObject popup = (GameObject)Instantiate(Resources.Load("popups/FirstTimeOfferCanvas"));
            popup.transform.SetParent(coinsPanel.transform.parent);
            popup.transform.SetAsLastSibling();
            RectTransform rect = popup.GetComponent<RectTransform>();
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;
            // These offsets make the popup rect extend 5 units past its anchors on every side.
            rect.offsetMax = new Vector2(5, 5);
            rect.offsetMin = new Vector2(-5, -5);
            popup.GetComponent<FirstTimeCoinsOfferUI>().Show(coinsPanel, callback, true);
            HasShownFirst = true;
        }
        else
        {
            GameObject popup = (GameObject)Instantiate(Resources.Load("popups/BuyCoinsCanvas"));
            popup.transform.SetParent(coinsPanel.transform.parent);
            popup.transform.SetAsLastSibling();
            popup.GetComponent<BuyCoinsPopup>().SetButton(coinsPanel);
            RectTransform rect = popup.GetComponent<RectTransform>();
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;
            rect.offsetMax = new Vector2(5, 5);
            rect.offsetMin = new Vector2(-5, -5);

            // The callback is forwarded only when it is non-null; the first-time branch passes it
            // along unchanged.
            if (callback != null)
            {
                popup.GetComponent<BuyCoinsPopup>().SetPurchaseCompleteCallback(callback);
            }
            HasShownFirst = false;
        }

        // Both popups are parented to the coins panel's parent, so moving the coins panel last
        // draws it above the new popup.
        coinsPanel.transform.SetAsLastSibling();
    }
}

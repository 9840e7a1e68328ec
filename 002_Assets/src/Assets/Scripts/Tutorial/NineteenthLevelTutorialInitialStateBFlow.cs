/*
 * Opens the nineteenth-level BFlow tutorial, which teaches a booster. OnEnter pauses the grid and
 * turns off hints. It grants a Cross boost when the player has none, then lifts the booster slot
 * above an overlay, parents the finger pointer to it and shows a dialog. Next reverses the slot
 * and pointer changes, activates the Cross booster and moves to
 * NineteenthLevelTutorialSecondStateBFlow. OnExit unpauses the grid.
 */
using UnityEngine;
using UnityEngine.UI;

public class NineteenthLevelTutorialInitialStateBFlow : ITutorialState
{
    private GameObject booster;
    private Button button;
    private UIBooster uiBooster;

    private GameObject fingerPointer;
    private Transform fingerPointerParent;

    public void OnEnter()
    {
        TutorialManager.Instance.StartTutorial();
        Match3Grid.Instance.PauseGame();
        Match3Grid.Instance.ShowHints = false;
        // Makes sure at least one Cross boost exists: with 0 in stock, one is added, and with 1 or
        // more, nothing changes.
        if (CBBoostManager.Instance.GetAmountOfBoosts(IngameBoosts.Cross) < 1)
        {
            Assets.Account.Account.Instance.User.AddBoost(BoosterExtensions.Id(IngameBoosts.Cross), TutorialManager.Instance.BoostIsUppdated, 1);
        }

        // The tutorial works on the parent of the third slot in Boosters (index 2); the button and
        // UIBooster are looked up under it.
        booster = UIIngame.Instance.UIBoosts.Boosters[2].transform.parent.gameObject;

        button = booster.GetComponentInChildren<Button>();
        // Enabled here and disabled again in Next, so the button is usable only during this step.
        button.interactable = true;
        uiBooster = booster.GetComponentInChildren<UIBooster>();

        fingerPointer = UIIngame.Instance.UiTutorialPanel.FingerPointer;

        TutorialManager.Instance.ShowUIOverlay(booster);

        // The pointer's original parent is kept so Next can return it there.
        fingerPointerParent = UIIngame.Instance.UiTutorialPanel.FingerPointer.transform.parent;
        fingerPointer.transform.SetParent(booster.transform);

        RectTransform rt = fingerPointer.GetComponent<RectTransform>();
        // Relative to the booster slot, the pointer is turned 225 degrees and placed 20 units
        // right and 140 up, at 0.8 scale.
        rt.localEulerAngles = new Vector3(0, 0, 225);
        rt.localPosition = new Vector3(20, 140, 0);

        fingerPointer.transform.localScale = Vector3.one * 0.8f;
        fingerPointer.SetActive(true);

        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_nineteen_dialogue_1_bflow"), TutorialAvatarImages.Marshall, true);
    }

    private void OnDialogClosed()
    {
    }

    public void Next()
    {
        UIIngame.Instance.RevertBoosterParent(booster);
        TutorialManager.Instance.HideUIOverlay();

        button.interactable = false;

        fingerPointer.transform.SetParent(fingerPointerParent);
        fingerPointer.SetActive(false);

        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
        // Activates the Cross booster on the slot's UIBooster before the next state locks the grid
        // to its target tile.
        uiBooster.ActivateTutorialBooster(IngameBoosts.Cross);

        TutorialManager.Instance.CurrentState = new NineteenthLevelTutorialSecondStateBFlow();
    }

    public void OnExit()
    {
        Match3Grid.Instance.UnPauseGame();
    }
}

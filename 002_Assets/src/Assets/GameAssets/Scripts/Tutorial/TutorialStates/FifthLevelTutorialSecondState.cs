/*
 * This is the closing step of the fifth-level tutorial. It pauses the grid, shows an overlay built
 * around the targets panel and opens a middle-top dialog with a close callback. Closing the dialog
 * hides the overlay, reverts the target panel's parent, hides the dialog and clears CurrentState.
 * OnExit then unpauses, restores hints and ends the tutorial.
 */
using UnityEngine;

public class FifthLevelTutorialSecondState : ITutorialState
{
    public void OnEnter()
    {
        Match3Grid.Instance.PauseGame();
        TutorialManager.Instance.ShowUIOverlay(UIIngame.Instance.UITargets.gameObject);
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_five_dialogue_2"), TutorialAvatarImages.Ellie, false);
    }

    private void OnDialogClosed()
    {
        TutorialManager.Instance.HideUIOverlay();
        // The target panel parent is reverted after the overlay is hidden.
        UIIngame.Instance.RevertTargetPanelParent();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();
        TutorialManager.Instance.CurrentState = null;
    }

    public void Next()
    {
    }

    public void OnExit()
    {
        Match3Grid.Instance.UnPauseGame();
        Match3Grid.Instance.ShowHints = true;
        TutorialManager.Instance.EndTutorial();
    }
}

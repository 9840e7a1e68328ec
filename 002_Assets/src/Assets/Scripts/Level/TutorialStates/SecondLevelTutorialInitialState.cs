/*
 * Opens the second-level tutorial: it starts the tutorial, pauses play, turns hints off and
 * spotlights the targets panel under a dialog. Closing the dialog hides the overlay, returns the
 * targets panel to its own parent and hands over to SecondLevelTutorialSecondState. OnExit only
 * unpauses, so hints stay off for the next state.
 */
using UnityEngine;

public class SecondLevelTutorialInitialState : ITutorialState
{
    public void OnEnter() {
        TutorialManager.Instance.StartTutorial();
        Match3Grid.Instance.PauseGame();
        Match3Grid.Instance.ShowHints = false;
        TutorialManager.Instance.ShowUIOverlay(UIIngame.Instance.UITargets.gameObject);

        UIIngame.Instance.UiTutorialPanel.TutorialDialogTopRight.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_two_dialogue_1"), TutorialAvatarImages.Ellie);
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.HideUIOverlay();
        // The targets panel goes back under its own parent once the overlay that spotlighted it is
        // hidden.
        UIIngame.Instance.RevertTargetPanelParent();

        UIIngame.Instance.UiTutorialPanel.TutorialDialogTopRight.Hide();
        TutorialManager.Instance.CurrentState = new SecondLevelTutorialSecondState();
    }

    public void Next()
    {
        
    }

    public void OnExit() {
        Match3Grid.Instance.UnPauseGame();
    }
}

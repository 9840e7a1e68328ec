/*
 * Paused dialog step. Closing it removes the overlay, unpauses the grid and hands over to the
 * third step; OnExit does nothing, so all cleanup lives in the close callback.
 */
using UnityEngine;

public class TwelfthLevelTutorialSecondState : ITutorialState {
    public void OnEnter() {
        TutorialManager.Instance.ShowUIOverlay();
        Match3Grid.Instance.PauseGame();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twelve_dialogue_2"), TutorialAvatarImages.Ellie);
    }

    private void OnDialogClosed() {
        TutorialManager.Instance.HideUIOverlay();
        Match3Grid.Instance.UnPauseGame();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Hide();
        TutorialManager.Instance.CurrentState = new TwelfthLevelTutorialThirdState();
    }

    public void Next() {

    }

    public void OnExit() {

    }
}

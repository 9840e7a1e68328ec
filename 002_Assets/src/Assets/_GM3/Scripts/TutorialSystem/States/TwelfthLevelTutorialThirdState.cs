/*
 * Paused dialog step that keeps the level-target panel visible above the overlay. On close it
 * restores that panel's parent, unpauses and moves to the guided-swap fourth step.
 */
using UnityEngine;

public class TwelfthLevelTutorialThirdState : ITutorialState {
    public void OnEnter() {
        TutorialManager.Instance.ShowUIOverlay(UIIngame.Instance.UITargets.gameObject);
        Match3Grid.Instance.PauseGame();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twelve_dialogue_3"), TutorialAvatarImages.Ellie);
    }

    private void OnDialogClosed() {
        Match3Grid.Instance.UnPauseGame();
        TutorialManager.Instance.HideUIOverlay();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Hide();
        UIIngame.Instance.RevertTargetPanelParent();
        TutorialManager.Instance.CurrentState = new TwelfthLevelTutorialFourthState();
    }

    public void Next() {

    }

    public void OnExit() {

    }
}

/*
 * Opens the non-B level-twelve flow. It raises the tutorial panel above its siblings, starts the
 * tutorial, pauses the grid and shows an intro dialog. Closing the dialog unpauses and moves
 * straight to the fourth step.
 */
using UnityEngine;

public class TwelfthLevelTutorialInitialState : ITutorialState {
    public void OnEnter() {
        TutorialManager.Instance.SetPanelAsLastSibling();
        TutorialManager.Instance.StartTutorial();
        Match3Grid.Instance.ShowHints = false;
        TutorialManager.Instance.ShowUIOverlay();
        Match3Grid.Instance.PauseGame();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twelve_dialogue_1"), TutorialAvatarImages.CandyKing);
    }

    public void Next() {

    }

    private void OnDialogClosed() {
        TutorialManager.Instance.HideUIOverlay();
        // OnExit is empty, so the unpause has to happen here, before the next state expects input.
        Match3Grid.Instance.UnPauseGame();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
        TutorialManager.Instance.CurrentState = new TwelfthLevelTutorialFourthState();
    }

    public void OnExit() {

    }
}

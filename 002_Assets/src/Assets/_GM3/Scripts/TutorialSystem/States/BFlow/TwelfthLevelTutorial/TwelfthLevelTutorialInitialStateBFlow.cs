/*
 * Opening B-flow step for level twelve. It raises the tutorial-started event, pauses the grid,
 * turns hints off and shows an intro dialog over the overlay. Closing the dialog moves to the
 * second B-flow step.
 */
using UnityEngine;

public class TwelfthLevelTutorialInitialStateBFlow : ITutorialState
{
    public void OnEnter()
    {
        TutorialManager.Instance.StartTutorial();
        Match3Grid.Instance.PauseGame();
        Match3Grid.Instance.ShowHints = false;

        TutorialManager.Instance.ShowUIOverlay();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twelve_dialogue_1_B_Flow"), TutorialAvatarImages.CandyKing);
    }

    private void OnDialogClosed()
    {
        TutorialManager.Instance.HideUIOverlay();
        UIIngame.Instance.RevertTargetPanelParent();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();
        // Switching state runs OnExit, which unpauses the grid before the second step sets up its
        // guided swap.
        TutorialManager.Instance.CurrentState = new TwelfthLevelTutorialSecondStateBFlow();
    }

    public void Next()
    {

    }

    public void OnExit()
    {
        Match3Grid.Instance.UnPauseGame();
    }
}

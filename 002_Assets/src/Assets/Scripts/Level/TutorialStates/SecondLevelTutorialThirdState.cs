/*
 * Final step of the second-level tutorial: it pauses play and spotlights the targets panel under a
 * dialog. Closing the dialog hides the overlay, returns the panel to its parent and clears
 * CurrentState. OnExit resumes play, turns hints back on and ends the tutorial.
 */
using UnityEngine;

public class SecondLevelTutorialThirdState : ITutorialState
{
    public void OnEnter() {
        Match3Grid.Instance.PauseGame();
        TutorialManager.Instance.ShowUIOverlay(UIIngame.Instance.UITargets.gameObject);
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTopRight.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_two_dialogue_3"), TutorialAvatarImages.Ellie);
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.HideUIOverlay();
        UIIngame.Instance.RevertTargetPanelParent();

        UIIngame.Instance.UiTutorialPanel.TutorialDialogTopRight.Hide();
        TutorialManager.Instance.CurrentState = null;
    }

    public void Next()
    {
        
    }

    public void OnExit() {
        Match3Grid.Instance.UnPauseGame();
        Match3Grid.Instance.ShowHints = true;
        TutorialManager.Instance.EndTutorial();
    }
}

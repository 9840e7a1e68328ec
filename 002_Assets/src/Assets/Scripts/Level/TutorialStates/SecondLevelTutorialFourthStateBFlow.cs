/// <summary>
/// Pauses the grid behind a dialog and an overlay that spotlights nothing. Closing the dialog only
/// clears CurrentState. OnExit hides the overlay, unpauses the grid, restores hints, moves the
/// tutorial panel back to first sibling and ends the tutorial.
/// </summary>
public class SecondLevelTutorialFourthStateBFlow : ITutorialState
{   
    public void OnEnter()
    {
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_two_dialogue_4_BFlow"), TutorialAvatarImages.Marshall);
        TutorialManager.Instance.ShowUIOverlay(null);
        Match3Grid.Instance.PauseGame();
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.CurrentState = null;        
    }

    public void Next()
    {
        
    }

    public void OnExit() {
        TutorialManager.Instance.HideUIOverlay();
        Match3Grid.Instance.UnPauseGame();
        Match3Grid.Instance.ShowHints = true;
        TutorialManager.Instance.SetPanelAsFirstSibling();
        TutorialManager.Instance.EndTutorial();
    }
}

/// <summary>
/// Shows the level-sixty-five opening dialog and, when it closes, removes the toffee highlight left
/// by the initial state and moves to the third state; its OnExit lifts the pause set by the initial
/// state.
/// </summary>
public class SixtyFifthLevelTutorialSecondState : ITutorialState 
{

    public void OnEnter()
    {
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_sixtyFifth_dialogue_1"), TutorialAvatarImages.CandyKing, false);
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();

        TutorialManager.Instance.CurrentState = new SixtyFifthLevelTutorialThirdState();
    }
    
    public void Next()
    {
    }

    public void OnExit()
    {
        Match3Grid.Instance.UnPauseGame();
    }
}

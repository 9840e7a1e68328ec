/// <summary>
/// Closing step of the level-sixty-five tutorial: it pauses the grid, shows an overlay with no
/// element raised and a dialog, and on closing clears TutorialManager's state; OnExit unpauses,
/// turns hints back on and ends the tutorial.
/// </summary>
public class SixtyFifthLevelTutorialFourthState : ITutorialState
{
    public void OnEnter()
    {
        Match3Grid.Instance.PauseGame();
        TutorialManager.Instance.ShowUIOverlay(null);
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(OnDialogClosed,
        LocalizationManager.GetString("tutorial_sixtyFifth_dialogue_3"),
            TutorialAvatarImages.Marshall, false);
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.CurrentState = null;
        TutorialManager.Instance.HideUIOverlay();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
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

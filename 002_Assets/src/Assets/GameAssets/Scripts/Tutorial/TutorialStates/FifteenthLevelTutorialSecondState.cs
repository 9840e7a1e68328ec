/// <summary>
/// Pauses the grid and shows a middle dialog with a close callback, over an overlay built around
/// the minion panel. Closing the dialog clears CurrentState and hides both the dialog and the
/// overlay. OnExit then unpauses, re-enables hints, sends the panel back and ends the tutorial,
/// undoing the setup from FifteenthLevelTutorialInitialState.
/// </summary>
public class FifteenthLevelTutorialSecondState : ITutorialState
{
    public void OnEnter()
    {
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_fifteen_dialogue_2"), TutorialAvatarImages.Marshall, false);
        TutorialManager.Instance.ShowUIOverlay(UIIngame.Instance.UIMinionPanel.gameObject);

        Match3Grid.Instance.PauseGame();
    }

    private void OnDialogClosed()
    {
        TutorialManager.Instance.CurrentState = null;

        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Hide();
        TutorialManager.Instance.HideUIOverlay();
    }

    public void Next()
    {
    }

    public void OnExit()
    {
        Match3Grid.Instance.UnPauseGame();

        Match3Grid.Instance.ShowHints = true;
        TutorialManager.Instance.SetPanelAsFirstSibling();
        TutorialManager.Instance.EndTutorial();
    }
}

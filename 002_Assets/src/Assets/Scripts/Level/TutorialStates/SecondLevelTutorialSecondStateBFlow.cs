/*
 * Pauses play and shows a dialog with grid[6][3] highlighted. Closing the dialog clears the
 * highlight and installs SecondLevelTutorialThirdStateBFlow. OnExit unpauses the grid.
 */
using System.Collections.Generic;

public class SecondLevelTutorialSecondStateBFlow : ITutorialState
{
    public void OnEnter() {
        Match3Grid.Instance.PauseGame();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleBottom.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_two_dialogue_2_BFlow"), TutorialAvatarImages.Marshall, true);
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { 
                                                                 Match3Grid.Instance.grid[6][3]
                                                             });
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.CurrentState = null;
        TutorialManager.Instance.RemoveHighlight();
        // The highlight is removed first, before the next state highlights its own four tiles,
        // grid[6][3] among them.
        TutorialManager.Instance.CurrentState = new SecondLevelTutorialThirdStateBFlow();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleBottom.Hide();
    }

    public void Next()
    {

    }

    public void OnExit() {
        Match3Grid.Instance.UnPauseGame();
    }
}

/*
 * Opens the seventh-level tutorial: it brings the tutorial panel to the front, highlights a line
 * of tiles, turns hints and grid highlighting off and shows a dialog. Closing the dialog removes
 * the highlight and hands over to SeventhLevelTutorialSecondState. OnExit turns grid highlighting
 * back on.
 */
using System.Collections.Generic;

public class SeventhLevelTutorialInitialState : ITutorialState
{
    public void OnEnter() {
        TutorialManager.Instance.SetPanelAsLastSibling();
        TutorialManager.Instance.StartTutorial();

        // Nine tiles, with first index 0 through 8 and second index always 5.
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> {
            Match3Grid.Instance.grid[0][5],
            Match3Grid.Instance.grid[1][5],
            Match3Grid.Instance.grid[2][5],
            Match3Grid.Instance.grid[3][5],
            Match3Grid.Instance.grid[4][5],
            Match3Grid.Instance.grid[5][5],
            Match3Grid.Instance.grid[6][5],
            Match3Grid.Instance.grid[7][5],
            Match3Grid.Instance.grid[8][5]
        });

        // Hints stay off through the following states until the OnExit of
        // SeventhLevelTutorialFourthState turns them back on.
        Match3Grid.Instance.ShowHints = false;

        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(OnDialogClosed, 
                                                                    LocalizationManager.GetString("tutorial_seven_dialogue_1"),                                                                    
                                                                    TutorialAvatarImages.Marshall);
        Match3Grid.Instance.GridInput.ShowHighlight = false;
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Hide();
        TutorialManager.Instance.CurrentState = new SeventhLevelTutorialSecondState();
    }

    public void Next()
    {
        
    }

    public void OnExit() {
        Match3Grid.Instance.GridInput.ShowHighlight = true;
    }
}

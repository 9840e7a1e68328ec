/*
 * This is the second step of the alternative fifth-level chain. It again raises the panel, starts
 * the tutorial and locks the same (2,5) down / (2,6) up swap as the previous step. It then
 * highlights only those two cells and shows a top dialog. Its guides clear on NewMove, as soon as
 * a move is made. Round completion unlocks input and installs FifthLevelTutorialThirdStateBFlow.
 * OnExit lowers the panel, while hints remain off until the next state exits.
 */
using System.Collections.Generic;
using UnityEngine;
public class FifthLevelTutorialSecondStateBFlow : ITutorialState
{
    private UISwipeArrow swipeArrow;

    public void OnEnter()
    {
        // The previous state never lowered the panel, so raising it here repeats that step.
        // StartTutorial is likewise called a second time in this chain.
        TutorialManager.Instance.SetPanelAsLastSibling();
        TutorialManager.Instance.StartTutorial();

        Match3Grid.Instance.NewMove += OnNewMove;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[2][5], DragDirection.DOWN,
            Match3Grid.Instance.grid[2][6], DragDirection.UP);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[2][5], DragDirection.DOWN);
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>
        {
            Match3Grid.Instance.grid[2][5],
            Match3Grid.Instance.grid[2][6],
        });


        // Hints are turned back on only in FifthLevelTutorialThirdStateBFlow.OnExit.
        Match3Grid.Instance.ShowHints = false;
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_five_dialogue_2_BFlow"), TutorialAvatarImages.Ellie, true);
    }

    private void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new FifthLevelTutorialThirdStateBFlow();
    }

    public void Next()
    {
    }

    /// <summary>
    /// Lowering the panel here means the final dialog state runs with the panel at first sibling.
    /// </summary>
    public void OnExit()
    {
        Match3Grid.Instance.NewMove -= OnNewMove;
        Match3Grid.Instance.RoundComplete -= RoundComplete;

        TutorialManager.Instance.SetPanelAsFirstSibling();
    }

    /// <summary>
    /// This responds to NewMove rather than GotMatch, so the guides go when the move starts.
    /// </summary>
    private void OnNewMove()
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();

        if (swipeArrow != null)
        {
            GameObject.Destroy(swipeArrow.gameObject);
        }
    }
}

/*
 * This is the first step of the alternative fifth-level tutorial chain. It raises the panel,
 * starts the tutorial, turns off both the input highlight and hints, and allows only the swap of
 * (2,5) down with (2,6) up. A middle-top dialog is shown. A match removes the guides. Round
 * completion unlocks input and moves to FifthLevelTutorialSecondStateBFlow. OnExit only
 * unsubscribes, so the panel order, hints and input highlight stay as set here until
 * FifthLevelTutorialThirdStateBFlow.OnExit restores them.
 */
using System.Collections.Generic;
using UnityEngine;

public class FifthLevelTutorialInitialStateBFlow : ITutorialState
{
    private UISwipeArrow swipeArrow;

    public void OnEnter()
    {
        TutorialManager.Instance.SetPanelAsLastSibling();
        TutorialManager.Instance.StartTutorial();

        // This setting is switched back on in FifthLevelTutorialThirdStateBFlow.OnExit.
        Match3Grid.Instance.GridInput.ShowHighlight = false;
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // The swap is locked from both ends, each cell dragging toward the other.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[2][5], DragDirection.DOWN,
            Match3Grid.Instance.grid[2][6], DragDirection.UP);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[2][5], DragDirection.DOWN);
        // The highlight covers the moving cell (2,5) plus all of row 6 from x=0 to x=4.
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>
        {
            Match3Grid.Instance.grid[2][5],
            Match3Grid.Instance.grid[0][6],
            Match3Grid.Instance.grid[1][6],
            Match3Grid.Instance.grid[2][6],
            Match3Grid.Instance.grid[3][6],
            Match3Grid.Instance.grid[4][6],
        });

        Match3Grid.Instance.ShowHints = false;
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(null, LocalizationManager.GetString("tutorial_five_dialogue_1_BFlow"), TutorialAvatarImages.Marshall, true);
    }

    public void Next()
    {
    }

    private void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        // The GotMatch and RoundComplete handlers are removed in OnExit.
        TutorialManager.Instance.CurrentState = new FifthLevelTutorialSecondStateBFlow();
    }

    public void OnExit()
    {
        Match3Grid.Instance.GotMatch -= OnMatch;
        Match3Grid.Instance.RoundComplete -= RoundComplete;
    }

    /// <summary>
    /// The guides are removed at the match, and the lock stays in place until RoundComplete.
    /// </summary>
    private void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();

        if (swipeArrow != null)
        {
            GameObject.Destroy(swipeArrow.gameObject);
        }
    }
}

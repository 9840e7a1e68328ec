/*
 * This is a tutorial step that allows only the swap of (0,3) right with (1,3) left. It shows an
 * arrow, highlights the moved pair and the column (1,4)-(1,5), and opens a top dialog. The guides
 * are removed on the first match. RoundComplete unlocks input and moves to
 * FirstLevelTutorialThirdState.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirstLevelTutorialSecondState : ITutorialState
{
    private UISwipeArrow swipeArrow;

    public void OnEnter()
    {
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // The move is locked from both ends, with each tile dragging toward the other.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[0][3], DragDirection.RIGHT,
            Match3Grid.Instance.grid[1][3], DragDirection.LEFT);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[0][3], DragDirection.RIGHT);
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>
        {
            Match3Grid.Instance.grid[0][3],
            Match3Grid.Instance.grid[1][3],
            Match3Grid.Instance.grid[1][4],
            Match3Grid.Instance.grid[1][5],
        });

        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_one_dialogue_2"), TutorialAvatarImages.Ellie, true);
    }

    private void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        // The OnEnter subscriptions are dropped in OnExit rather than here.
        TutorialManager.Instance.CurrentState = new FirstLevelTutorialThirdState();
    }


    /// <summary>
    /// Cleanup of the guides happens at the match. Unlocking happens later, at round completion.
    /// </summary>
    private void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();

        if (swipeArrow != null)
        {
            GameObject.Destroy(swipeArrow.gameObject);
        }
    }

    public void Next()
    {
    }

    public void OnExit()
    {
        Match3Grid.Instance.GotMatch -= OnMatch;
        Match3Grid.Instance.RoundComplete -= RoundComplete;
    }
}

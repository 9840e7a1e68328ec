/*
 * This is a tutorial step that allows a single swap, tile (5,3) up with (5,2) down. It shows an
 * arrow, highlights the tiles involved and opens a dialog at a set screen position. When the first
 * match lands, the guides are removed. When the round completes, the grid is unlocked and
 * FirstLevelTutorialSixthState takes over.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirstLevelTutorialFifthState : ITutorialState
{
    private UISwipeArrow swipeArrow;

    public void OnEnter()
    {
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // Both cells of the swap are locked, each with the direction toward the other. This lets
        // the move start from either tile.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[5][3], DragDirection.UP,
            Match3Grid.Instance.grid[5][2], DragDirection.DOWN);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[5][3], DragDirection.UP);
        // The highlighted tiles are the swap pair plus the column and row pieces that complete the
        // match.
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>
        {
            Match3Grid.Instance.grid[5][0],
            Match3Grid.Instance.grid[5][1],
            Match3Grid.Instance.grid[5][2],
            Match3Grid.Instance.grid[5][3],
            Match3Grid.Instance.grid[3][2],
            Match3Grid.Instance.grid[4][2],
        });
        UIIngame.Instance.UiTutorialPanel.ShowOnPosition(0.07f, 0.2f, null, LocalizationManager.GetString("tutorial_one_dialogue_5"), TutorialAvatarImages.Ellie, true);
    }

    private void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        // Replacing CurrentState moves the tutorial on. The event handlers are removed in OnExit,
        // not here.
        TutorialManager.Instance.CurrentState = new FirstLevelTutorialSixthState();
    }


    /// <summary>
    /// Clears the highlight, dialog and arrow when a match occurs. The grid stays locked until
    /// RoundComplete.
    /// </summary>
    private void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogModifiable.Hide();

        // Destroy does not null the field, so the reference remains after this call.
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

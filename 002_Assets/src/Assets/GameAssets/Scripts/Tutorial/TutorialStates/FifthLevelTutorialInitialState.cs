/*
 * This is the opening step of the fifth level's tutorial. It raises the panel, starts the
 * tutorial, disables hints and allows only the swap of (3,3) right with (4,3) left. Unlike the
 * match-based steps, it clears its guides on NewMove, so they go as soon as a move is made. Round
 * completion unlocks input and hands over to FifthLevelTutorialSecondState. OnExit restores hints
 * and lowers the panel.
 */
using ES2Internal;
using System.Collections.Generic;
using UnityEngine;

public class FifthLevelTutorialInitialState : ITutorialState
{
    private UISwipeArrow swipeArrow;

    public void OnEnter()
    {
        TutorialManager.Instance.SetPanelAsLastSibling();
        TutorialManager.Instance.StartTutorial();

        Match3Grid.Instance.NewMove += OnNewMove;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // The swap is locked from both ends, so either tile can start the move.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[3][3], DragDirection.RIGHT,
            Match3Grid.Instance.grid[4][3], DragDirection.LEFT);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[3][3], DragDirection.RIGHT);
        // Only the two swapped cells are highlighted.
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[3][3], Match3Grid.Instance.grid[4][3] });

        Match3Grid.Instance.ShowHints = false;
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_five_dialogue_1"), TutorialAvatarImages.Ellie, true);
    }

    private void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new FifthLevelTutorialSecondState();
    }

    public void Next()
    {
    }

    /// <summary>
    /// Unsubscribes from the same two events OnEnter used, then re-enables hints and moves the
    /// panel back to first sibling.
    /// </summary>
    public void OnExit()
    {
        Match3Grid.Instance.NewMove -= OnNewMove;
        Match3Grid.Instance.RoundComplete -= RoundComplete;

        Match3Grid.Instance.ShowHints = true;
        TutorialManager.Instance.SetPanelAsFirstSibling();
    }

    /// <summary>
    /// This is the NewMove handler, so it fires when the player moves rather than waiting for a
    /// match to resolve.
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

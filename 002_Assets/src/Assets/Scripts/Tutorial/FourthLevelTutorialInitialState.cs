/*
 * Opens the fourth-level tutorial. OnEnter starts the tutorial, turns off hints, subscribes to the
 * match and round-complete events and locks input to one swap. It then shows an arrow, a five-tile
 * highlight and a top dialog. OnMatch clears these cues once the swap matches. RoundComplete
 * unlocks the grid and moves on to FourthLevelTutorialSecondState. OnExit removes the handlers
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

public class FourthLevelTutorialInitialState : ITutorialState
{
    private UISwipeArrow swipeArrow;

    public void OnEnter()
    {
        TutorialManager.Instance.StartTutorial();
        Match3Grid.Instance.ShowHints = false;
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // Lock the grid so the player cannot modify any tiles than the one given
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[4][2], DragDirection.DOWN, Match3Grid.Instance.grid[4][3], DragDirection.UP);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[4][2], DragDirection.DOWN);
        // Highlights grid[2..5][3] and the moving tile grid[4][2]: the column the swapped piece
        // joins plus the piece itself.
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() { Match3Grid.Instance.grid[2][3], Match3Grid.Instance.grid[3][3], Match3Grid.Instance.grid[4][3], Match3Grid.Instance.grid[5][3], Match3Grid.Instance.grid[4][2] });
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_four_dialogue_1"), TutorialAvatarImages.Ellie, true);
    }

    private void RoundComplete()
    {
        // Make the grid available to player input again
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new FourthLevelTutorialSecondState();
    }

    /// <summary>
    /// Clears highlight, dialog and arrow as soon as GotMatch fires; the null check uses Unity's
    /// overload, which also treats a destroyed arrow as null.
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

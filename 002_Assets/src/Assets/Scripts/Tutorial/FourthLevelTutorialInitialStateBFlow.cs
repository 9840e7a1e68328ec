/*
 * BFlow opening of the fourth-level tutorial, and the whole chain in this variant. OnEnter brings
 * the panel forward, starts the tutorial, subscribes to NewMove and RoundComplete, locks input to
 * one swap, and shows an arrow, a highlight and a dialog. Cues clear as soon as any move is made,
 * not on a match. RoundComplete unlocks the grid and clears CurrentState with no successor. OnExit
 * unsubscribes, restores hints and panel order, and ends the tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

public class FourthLevelTutorialInitialStateBFlow : ITutorialState
{
    private UISwipeArrow swipeArrow;

    public void OnEnter()
    {
        TutorialManager.Instance.SetPanelAsLastSibling();
        TutorialManager.Instance.StartTutorial();
        Match3Grid.Instance.NewMove += OnNewMove;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // Lock the grid so the player cannot modify any tiles than the one given
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[5][4], DragDirection.DOWN, Match3Grid.Instance.grid[5][5], DragDirection.UP);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[5][4], DragDirection.DOWN);
        // Only the two swapped tiles are highlighted, not a line they complete.
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() { Match3Grid.Instance.grid[5][4], Match3Grid.Instance.grid[5][5] });
        Match3Grid.Instance.ShowHints = false;
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_four_dialogue_1_BFlow"), TutorialAvatarImages.Ellie, true);
    }

    private void RoundComplete()
    {
        // Make the grid available to player input again
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = null;
    }

    public void Next()
    {
    }

    public void OnExit()
    {
        Match3Grid.Instance.NewMove -= OnNewMove;
        Match3Grid.Instance.RoundComplete -= RoundComplete;
        // Reverses the setup from OnEnter: hints were turned off and the panel was made last
        // sibling there.
        Match3Grid.Instance.ShowHints = true;
        TutorialManager.Instance.SetPanelAsFirstSibling();
        TutorialManager.Instance.EndTutorial();
    }

    /// <summary>
    /// Hooked to NewMove instead of GotMatch, so the cues go away on the move itself whether or not
    /// it matches.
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

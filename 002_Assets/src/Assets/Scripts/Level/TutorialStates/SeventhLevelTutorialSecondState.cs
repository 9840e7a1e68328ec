/*
 * Locks the grid so grid[6][3] can only move down and grid[6][4] only up, marks the move with an
 * arrow and highlights on five tiles, and shows a top dialog with no close callback. The first
 * match clears the highlight, the dialog and the arrow. When the round completes, the grid is
 * unlocked and SeventhLevelTutorialThirdState starts.
 */
using System;
using System.Collections.Generic;

public class SeventhLevelTutorialSecondState : ITutorialState
{
    UISwipeArrow swipeArrow;

    public void OnEnter() {
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[6][3], DragDirection.DOWN,
                                                   Match3Grid.Instance.grid[6][4], DragDirection.UP);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[6][3], DragDirection.DOWN);

        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { 
                                                                 Match3Grid.Instance.grid[6][3],  
                                                                 Match3Grid.Instance.grid[7][3],
                                                                 Match3Grid.Instance.grid[6][4], 
                                                                 Match3Grid.Instance.grid[7][4],
                                                                 Match3Grid.Instance.grid[8][4]
                                                             });

        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_seven_dialogue_2"), TutorialAvatarImages.Ellie, true);
    }

    /// <summary>
    /// RoundComplete moves on, not GotMatch, so the next state is set up only after the round
    /// holding the match has ended.
    /// </summary>
    void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new SeventhLevelTutorialThirdState();
    }

    void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
		if (swipeArrow != null)
		{
			UnityEngine.Object.Destroy(swipeArrow.gameObject);
		}
    }

    public void Next()
    {
        
    }

    /// <summary>
    /// Removing both handlers stops later matches from running this state's cleanup.
    /// </summary>
    public void OnExit() {
        Match3Grid.Instance.GotMatch -= OnMatch;
        Match3Grid.Instance.RoundComplete -= RoundComplete;
    }
}

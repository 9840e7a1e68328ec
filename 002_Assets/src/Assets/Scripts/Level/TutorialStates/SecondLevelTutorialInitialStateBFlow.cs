/*
 * Teaches the first swipe of the second level's B flow. The grid is locked to one swap, a swipe
 * arrow and tile highlights point at the move, and a dialog with no close callback explains it.
 * The first match removes the highlight, the dialog and the arrow. When that round finishes, the
 * grid is unlocked and SecondLevelTutorialSecondStateBFlow takes over. Both grid events are
 * subscribed in OnEnter and dropped in OnExit.
 */
using System;
using System.Collections.Generic;

public class SecondLevelTutorialInitialStateBFlow : ITutorialState
{
    UISwipeArrow swipeArrow;

    public void OnEnter() {
        TutorialManager.Instance.SetPanelAsLastSibling();
        TutorialManager.Instance.StartTutorial();
        Match3Grid.Instance.GridInput.ShowHighlight = false;
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // The only drags allowed are grid[7][1] to the left and grid[6][1] to the right.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[7][1], DragDirection.LEFT,
                                                   Match3Grid.Instance.grid[6][1], DragDirection.RIGHT);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[7][1], DragDirection.LEFT);

        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { 
                                                                 Match3Grid.Instance.grid[7][1], 
                                                                 Match3Grid.Instance.grid[6][0], 
                                                                 Match3Grid.Instance.grid[6][1], 
                                                                 Match3Grid.Instance.grid[6][2],
                                                                 Match3Grid.Instance.grid[6][3]
                                                             });

        Match3Grid.Instance.ShowHints = false;
        // The dialog has no callback, so closing it cannot advance the tutorial; OnMatch hides it.
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleBottom.Show(null, LocalizationManager.GetString("tutorial_two_dialogue_1_BFlow"), TutorialAvatarImages.Marshall, true);
    }

    public void Next()
    {
        
    }

    void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new SecondLevelTutorialSecondStateBFlow();
    }


    public void OnExit() {
        Match3Grid.Instance.GotMatch -= OnMatch;
        Match3Grid.Instance.RoundComplete -= RoundComplete;
    }

    void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleBottom.Hide();
		if (swipeArrow != null)
		{
			UnityEngine.Object.Destroy(swipeArrow.gameObject);
		}
    }
}

/*
 * Second step of the second-level tutorial. It locks the grid to grid[2][2] going up and
 * grid[2][1] going down, shows an arrow, and highlights grid[1][1], grid[2][1], grid[3][1] and
 * grid[2][2] under a top dialog that stays open. A match clears these hints. The end of that round
 * unlocks the grid and hands over to SecondLevelTutorialThirdState.
 */
using System;
using System.Collections.Generic;

public class SecondLevelTutorialSecondState : ITutorialState
{
    UISwipeArrow swipeArrow;

    public void OnEnter() {
        // Both handlers are removed in OnExit; left attached, a later match would run this state's
        // cleanup again.
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[2][2], DragDirection.UP,
                                                   Match3Grid.Instance.grid[2][1], DragDirection.DOWN);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[2][2], DragDirection.UP);

        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { 
                                                                 Match3Grid.Instance.grid[1][1], 
                                                                 Match3Grid.Instance.grid[2][1], 
                                                                 Match3Grid.Instance.grid[3][1],
                                                                 Match3Grid.Instance.grid[2][2]
                                                             });

        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_two_dialogue_2"), TutorialAvatarImages.Ellie, true);
    }

    void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new SecondLevelTutorialThirdState();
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

    public void OnExit() {
        Match3Grid.Instance.GotMatch -= OnMatch;
        Match3Grid.Instance.RoundComplete -= RoundComplete;
    }
}

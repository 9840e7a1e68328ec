/*
 * Second swipe of the seventh-level tutorial. Only grid[2][3] moving down and grid[2][4] moving up
 * are allowed, with an arrow on grid[2][3] and highlights on grid[2][1] through grid[2][4] under a
 * top dialog. The first match clears these hints. When the round completes, the grid is unlocked
 * and SeventhLevelTutorialFourthState takes over.
 */
using System;
using System.Collections.Generic;

public class SeventhLevelTutorialThirdState : ITutorialState
{
    UISwipeArrow swipeArrow;

    public void OnEnter() {
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[2][3], DragDirection.DOWN,
                                                   Match3Grid.Instance.grid[2][4], DragDirection.UP);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[2][3], DragDirection.DOWN);

        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { 
                                                                 Match3Grid.Instance.grid[2][1], 
                                                                 Match3Grid.Instance.grid[2][2], 
                                                                 Match3Grid.Instance.grid[2][3],
                                                                 Match3Grid.Instance.grid[2][4]
                                                             });

        // The dialog has no close callback, so OnMatch hides it, not the player.
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_seven_dialogue_3"), TutorialAvatarImages.Marshall, true);        
    }

    void RoundComplete()
    {
        // The grid is unlocked before the state changes, so the next state starts with a free
        // grid.
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new SeventhLevelTutorialFourthState();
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

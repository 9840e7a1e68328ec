/*
 * Second swipe lesson of the second level's B flow. The grid is locked so grid[6][3] can only go
 * down and grid[6][4] only up. An arrow and highlights on grid[6][3], grid[5][4], grid[6][4] and
 * grid[7][4] mark the move, and hints are off. A match hides the highlight, the bottom dialog and
 * the arrow. The end of that round unlocks the grid and moves to
 * SecondLevelTutorialFourthStateBFlow.
 */
using System;
using System.Collections.Generic;

public class SecondLevelTutorialThirdStateBFlow : ITutorialState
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
                                                                 Match3Grid.Instance.grid[5][4], 
                                                                 Match3Grid.Instance.grid[6][4],
                                                                 Match3Grid.Instance.grid[7][4]
                                                             });

        Match3Grid.Instance.ShowHints = false;
        // With no close callback, only a match moves this state forward.
        UIIngame.Instance.UiTutorialPanel.TutorialDialogBottom.Show(null, LocalizationManager.GetString("tutorial_two_dialogue_3_BFlow"), TutorialAvatarImages.Marshall, true);
    }

    public void Next()
    {
        
    }

    void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new SecondLevelTutorialFourthStateBFlow();
    }


    /// <summary>
    /// Unsubscribing here keeps a later match from running this state's cleanup again.
    /// </summary>
    public void OnExit() {
        Match3Grid.Instance.GotMatch -= OnMatch;
        Match3Grid.Instance.RoundComplete -= RoundComplete;
    }

    void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogBottom.Hide();
		if (swipeArrow != null)
		{
			UnityEngine.Object.Destroy(swipeArrow.gameObject);
		}
    }
}

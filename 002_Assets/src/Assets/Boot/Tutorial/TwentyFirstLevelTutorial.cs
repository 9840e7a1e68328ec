/*
 * Chains four tutorial states for a level: an opening dialog with three highlighted tiles, two
 * scripted swaps each limited by LockDownGrid, and a closing dialog over an overlay. Each state
 * builds the next one and assigns it to TutorialManager.Instance.CurrentState, either from a
 * dialog close callback or from a RoundComplete handler. The swipe states show their prompt with
 * ShowOnPosition and the Ellie avatar, and close it through TutorialDialogModifiable when a match
 * arrives. Hints stay off from the first state's OnEnter until the last state's OnExit.
 */
using UnityEngine;
using System.Collections.Generic;
using MarchingBytes;

public class TwentyFirstLevelTutorialInitialStateBFlow : ITutorialState
{
	
	public TwentyFirstLevelTutorialInitialStateBFlow()
	{
	}

	public void OnEnter()
	{
		// StartTutorial here pairs with EndTutorial in the fourth state's OnExit.
		TutorialManager.Instance.StartTutorial();
		Match3Grid.Instance.PauseGame();
		Match3Grid.Instance.ShowHints = false;
		// The three tiles are highlighted while the game is paused; OnDialogClosed removes the
		// highlight before the next state adds its own.
		TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() {Match3Grid.Instance.grid[1][4], Match3Grid.Instance.grid[2][1], 
                                                                        Match3Grid.Instance.grid[4][1]});
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twentyfirst_dialogue_1_bflow"), TutorialAvatarImages.Marshall);
	}

    void OnDialogClosed()
    {
		TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
		TutorialManager.Instance.CurrentState = new TwentyFirstLevelTutorialSecondStateBFlow();
    }
	
	public void Next()
	{
		
	}

	public void OnExit()
	{
		Match3Grid.Instance.UnPauseGame();
	}
}

public class TwentyFirstLevelTutorialSecondStateBFlow : ITutorialState
{
	private UISwipeArrow swipeArrow;
	
	public TwentyFirstLevelTutorialSecondStateBFlow()
	{
	}

	public void OnEnter()
	{
		Match3Grid.Instance.GotMatch += OnMatch;
		Match3Grid.Instance.RoundComplete += RoundComplete;
		// Allowed swap: grid[5][2] left with grid[4][2] right, highlighted with grid[4][0] and
		// grid[4][1]; the grid stays locked until RoundComplete calls UnlockGrid.
		Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[5][2], DragDirection.LEFT, Match3Grid.Instance.grid[4][2], DragDirection.RIGHT);
		swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[5][2], DragDirection.LEFT);
		TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() {Match3Grid.Instance.grid[4][0], Match3Grid.Instance.grid[4][1], 
																		Match3Grid.Instance.grid[4][2], Match3Grid.Instance.grid[5][2]});		
		// Passes no callback and a true swipe flag, like the other swipe prompts; OnMatch hides it
		// through TutorialDialogModifiable.
		UIIngame.Instance.UiTutorialPanel.ShowOnPosition(0.07f, 0.2f, null, LocalizationManager.GetString("tutorial_twentyfirst_dialogue_2_bflow"), TutorialAvatarImages.Ellie, true);
	}

    void RoundComplete()
    {
		Match3Grid.Instance.GridInput.UnlockGrid();
		TutorialManager.Instance.CurrentState = new TwentyFirstLevelTutorialThirdStateBFlow();
    }
	
	/// <summary>
	/// Only clears the prompt, highlight and arrow; moving to the next state is left to
	/// RoundComplete.
	/// </summary>
	void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
	{
		TutorialManager.Instance.RemoveHighlight();			
		UIIngame.Instance.UiTutorialPanel.TutorialDialogModifiable.Hide();
		if(swipeArrow != null)
		{
			Object.Destroy(swipeArrow.gameObject);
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

public class TwentyFirstLevelTutorialThirdStateBFlow : ITutorialState
{
	private UISwipeArrow swipeArrow;
	
	public TwentyFirstLevelTutorialThirdStateBFlow()
	{
	}

	public void OnEnter()
	{
		Match3Grid.Instance.GotMatch += OnMatch;
		Match3Grid.Instance.RoundComplete += RoundComplete;
		// The second swap is grid[1][0] moving right with grid[2][0] moving left; both are
		// highlighted along with grid[2][1] and grid[2][2].
		Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[1][0], DragDirection.RIGHT, Match3Grid.Instance.grid[2][0], DragDirection.LEFT);
		swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[1][0], DragDirection.RIGHT);
		TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() {Match3Grid.Instance.grid[1][0], Match3Grid.Instance.grid[2][0], 
																		Match3Grid.Instance.grid[2][1], Match3Grid.Instance.grid[2][2]});		
		UIIngame.Instance.UiTutorialPanel.ShowOnPosition(0.07f, 0.2f, null, LocalizationManager.GetString("tutorial_twentyfirst_dialogue_3_bflow"), TutorialAvatarImages.Ellie, true);
	}

    void RoundComplete()
    {
		Match3Grid.Instance.GridInput.UnlockGrid();
		TutorialManager.Instance.CurrentState = new TwentyFirstLevelTutorialFourthStateBFlow();
    }
	
	void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
	{
		TutorialManager.Instance.RemoveHighlight();			
		UIIngame.Instance.UiTutorialPanel.TutorialDialogModifiable.Hide();
		if(swipeArrow != null)
		{
			Object.Destroy(swipeArrow.gameObject);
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

public class TwentyFirstLevelTutorialFourthStateBFlow : ITutorialState
{
	
	public TwentyFirstLevelTutorialFourthStateBFlow()
	{
	}

	public void OnEnter()
	{
		// Unlike the swipe states, this one pauses the game again, and OnExit unpauses it.
		Match3Grid.Instance.PauseGame();
		TutorialManager.Instance.ShowUIOverlay(null);
		UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twentyfirst_dialogue_4_bflow"), TutorialAvatarImages.Marshall);
	}

    void OnDialogClosed()
    {
		TutorialManager.Instance.HideUIOverlay();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();
		// A null CurrentState closes the sequence, and OnExit restores hints and ends the
		// tutorial.
		TutorialManager.Instance.CurrentState = null;
    }
	
	public void Next()
	{
		
	}

	public void OnExit()
	{
		Match3Grid.Instance.UnPauseGame();
		Match3Grid.Instance.ShowHints = true;
		TutorialManager.Instance.EndTutorial();
	}
}

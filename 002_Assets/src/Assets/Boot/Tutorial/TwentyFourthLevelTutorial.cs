/*
 * Runs six tutorial states for a level, alternating paused dialog steps with swipe steps in which
 * the player makes one scripted swap. Each state creates its successor and assigns it to
 * TutorialManager.Instance.CurrentState, either from a dialog close callback or from the grid's
 * RoundComplete event. Swipe steps subscribe to GotMatch and RoundComplete in OnEnter and
 * unsubscribe in OnExit. They lock the grid to one tile pair and remove their arrow, highlight and
 * prompt on a match. The last step highlights the object named Blob and ends the tutorial when its
 * dialog closes.
 */
using UnityEngine;
using System.Collections.Generic;
using MarchingBytes;

public class TwentyFourthLevelTutorialInitialStateBFlow : ITutorialState
{
	
	public TwentyFourthLevelTutorialInitialStateBFlow()
	{
	}

	public void OnEnter()
	{
		// StartTutorial pairs with EndTutorial in the sixth state's OnExit, and hints stay off
		// until then.
		TutorialManager.Instance.StartTutorial();
		Match3Grid.Instance.PauseGame();
		Match3Grid.Instance.ShowHints = false;
		TutorialManager.Instance.ShowUIOverlay(null);
		
		UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twentyfour_dialogue_1_bflow"), TutorialAvatarImages.CandyKing);
	}

    void OnDialogClosed()
    {
        // The dialog and overlay are both hidden before CurrentState is replaced, so neither is
        // left showing into the swipe step.
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();
		TutorialManager.Instance.HideUIOverlay();
		TutorialManager.Instance.CurrentState = new TwentyFourthLevelTutorialSecondStateBFlow();
    }
	
	public void Next()
	{
		
	}

	public void OnExit()
	{
		Match3Grid.Instance.UnPauseGame();
	}
}

public class TwentyFourthLevelTutorialSecondStateBFlow : ITutorialState
{
	/// <summary>
	/// Created in OnEnter and destroyed in OnMatch; it is held in a field because the two run at
	/// different times.
	/// </summary>
	private UISwipeArrow swipeArrow;
	
	public TwentyFourthLevelTutorialSecondStateBFlow()
	{
	}

	public void OnEnter()
	{
		Match3Grid.Instance.GotMatch += OnMatch;
		Match3Grid.Instance.RoundComplete += RoundComplete;
		// Allowed swap: grid[4][4] left with grid[3][4] right; the highlight adds grid[3][2],
		// grid[3][3] and grid[3][5], five tiles in all.
		Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[4][4], DragDirection.LEFT, 
													Match3Grid.Instance.grid[3][4], DragDirection.RIGHT);
		swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[4][4], DragDirection.LEFT);
		TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() {Match3Grid.Instance.grid[3][2], Match3Grid.Instance.grid[3][3], 
																		Match3Grid.Instance.grid[3][4], Match3Grid.Instance.grid[4][4],
																		Match3Grid.Instance.grid[3][5]});		
		// Null callback and shouldSwipe true: the dialog hides its next arrow and ignores clicks,
		// so only OnMatch hides it.
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_twentyfour_dialogue_2_bflow"), TutorialAvatarImages.Ellie, true);
	}

    /// <summary>
    /// The grid is unlocked here; the third state then pauses the game for its dialog.
    /// </summary>
    void RoundComplete()
    {
		Match3Grid.Instance.GridInput.UnlockGrid();
		TutorialManager.Instance.CurrentState = new TwentyFourthLevelTutorialThirdStateBFlow();
    }
	
	void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
	{
		TutorialManager.Instance.RemoveHighlight();			
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
		// The null check skips Destroy when no arrow was returned or it is already gone.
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

public class TwentyFourthLevelTutorialThirdStateBFlow : ITutorialState
{
	
	public TwentyFourthLevelTutorialThirdStateBFlow()
	{
	}

	public void OnEnter()
	{
		// The pause lasts only for this dialog step; OnExit unpauses.
		Match3Grid.Instance.PauseGame();
		// Highlights the single tile grid[4][6] while its dialog is open; OnDialogClosed removes
		// it before the fourth state highlights its own tiles.
		TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() {	Match3Grid.Instance.grid[4][6]});		
		UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twentyfour_dialogue_3_bflow"), TutorialAvatarImages.Marshall);
	}

    void OnDialogClosed()
    {
		TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();
		TutorialManager.Instance.CurrentState = new TwentyFourthLevelTutorialFourthStateBFlow();
    }
	
	public void Next()
	{
		
	}

	public void OnExit()
	{
		Match3Grid.Instance.UnPauseGame();
	}
}

public class TwentyFourthLevelTutorialFourthStateBFlow : ITutorialState
{
	private UISwipeArrow swipeArrow;
	
	public TwentyFourthLevelTutorialFourthStateBFlow()
	{
	}

	public void OnEnter()
	{
		Match3Grid.Instance.GotMatch += OnMatch;
		Match3Grid.Instance.RoundComplete += RoundComplete;
		// Swap grid[3][5] left with grid[2][5] right, highlighted with grid[0][5] and grid[1][5].
		Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[3][5], DragDirection.LEFT, Match3Grid.Instance.grid[2][5], DragDirection.RIGHT);
		swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[3][5], DragDirection.LEFT);
		TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() {Match3Grid.Instance.grid[0][5], Match3Grid.Instance.grid[1][5], 
																		Match3Grid.Instance.grid[2][5], Match3Grid.Instance.grid[3][5]});		
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_twentyfour_dialogue_4_bflow"), TutorialAvatarImages.Ellie, true);
	}

    void RoundComplete()
    {
		Match3Grid.Instance.GridInput.UnlockGrid();
		TutorialManager.Instance.CurrentState = new TwentyFourthLevelTutorialFifthStateBFlow();
    }
	
	void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
	{
		TutorialManager.Instance.RemoveHighlight();			
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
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

public class TwentyFourthLevelTutorialFifthStateBFlow : ITutorialState
{
	
	/// <summary>
	/// Same role as in the other swipe states: set in OnEnter, destroyed in OnMatch.
	/// </summary>
	private UISwipeArrow swipeArrow;
	
	public TwentyFourthLevelTutorialFifthStateBFlow()
	{
	}

	public void OnEnter()
	{
		Match3Grid.Instance.GotMatch += OnMatch;
		Match3Grid.Instance.RoundComplete += RoundComplete;
		// Vertical swap: grid[5][6] down with grid[5][7] up, highlighted with grid[3][7] and
		// grid[4][7]; RoundComplete then moves to the sixth state.
		Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[5][6], DragDirection.DOWN,
													Match3Grid.Instance.grid[5][7], DragDirection.UP);
		swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[5][6], DragDirection.DOWN);
		TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() {Match3Grid.Instance.grid[3][7], Match3Grid.Instance.grid[4][7], 
																		Match3Grid.Instance.grid[5][7], Match3Grid.Instance.grid[5][6]});		
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_twentyfour_dialogue_5_bflow"), TutorialAvatarImages.Ellie, true);
	}

    void RoundComplete()
    {
		Match3Grid.Instance.GridInput.UnlockGrid();
		TutorialManager.Instance.CurrentState = new TwentyFourthLevelTutorialSixthStateBFlow();
    }
	
	void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
	{
		TutorialManager.Instance.RemoveHighlight();			
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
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

public class TwentyFourthLevelTutorialSixthStateBFlow : ITutorialState
{
	
	public TwentyFourthLevelTutorialSixthStateBFlow()
	{
	}

	public void OnEnter()
	{
		Match3Grid.Instance.PauseGame();
		TutorialManager.Instance.ShowUIOverlay(UIIngame.Instance.UITargets.gameObject);
		TutorialManager.Instance.HideUIOverlay();
		// GameObject.Find returns null when no active object is named Blob, and reading transform
		// would then throw, so one must be active at this point.
		TutorialManager.Instance.HighlightMinionBlob(GameObject.Find("Blob").transform.position);
		UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twentyfour_dialogue_6_bflow"), TutorialAvatarImages.Marshall);
	}

    void OnDialogClosed()
    {
		TutorialManager.Instance.RemoveHighlight();
		UIIngame.Instance.RevertTargetPanelParent();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();
		// Ends the chain; OnExit unpauses, turns hints back on and calls EndTutorial.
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

/*
 * Runs a five-step level tutorial as a chain of ITutorialState objects, each creating its
 * successor and assigning it to TutorialManager.Instance.CurrentState. The first step starts the
 * tutorial, turns hints off and shows an opening dialog over an overlay. The second highlights the
 * teleporter pair. The third and fourth each restrict the grid to one scripted swap and advance on
 * RoundComplete, and the fifth brings up the targets panel and finishes. Dialog steps pause the
 * game on entry and unpause in OnExit, while swipe steps leave it running so the player can move.
 */
using UnityEngine;
using System.Collections.Generic;
using MarchingBytes;

public class TwentyEightLevelTutorialInitialStateBFlow : ITutorialState
{
	
	public TwentyEightLevelTutorialInitialStateBFlow()
	{
	}

	public void OnEnter()
	{
		TutorialManager.Instance.StartTutorial();
		// Hints are switched off here and only switched back on in the fifth state's OnExit,
		// together with EndTutorial.
		Match3Grid.Instance.PauseGame();
		Match3Grid.Instance.ShowHints = false;
		TutorialManager.Instance.ShowUIOverlay(null);
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twentyeight_dialogue_1_bflow"), TutorialAvatarImages.Marshall);
	}

    void OnDialogClosed()
    {
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
		TutorialManager.Instance.HideUIOverlay();
		TutorialManager.Instance.CurrentState = new TwentyEightLevelTutorialSecondStateBFlow();
    }
	
	public void Next()
	{
		
	}

	public void OnExit()
	{
		Match3Grid.Instance.UnPauseGame();
	}
}

public class TwentyEightLevelTutorialSecondStateBFlow : ITutorialState
{
	public TwentyEightLevelTutorialSecondStateBFlow()
	{
	}

	public void OnEnter()
	{
		Match3Grid.Instance.PauseGame();
		
		// GetComponentInChildren returns the first active match under tilesContainer or null, and
		// a null would make the next line throw, so the level must contain both a TeleportIn and a
		// TeleportOut.
		TeleportIn teleportIn = Match3Grid.Instance.tilesContainer.GetComponentInChildren<TeleportIn>();
		TeleportOut teleportOut = Match3Grid.Instance.tilesContainer.GetComponentInChildren<TeleportOut>();
		
		TutorialManager.Instance.HighlightTeleporters(new List<GameObject>() {teleportIn.gameObject, teleportOut.gameObject});		
		UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twentyeight_dialogue_2_bflow"), TutorialAvatarImages.Marshall);
	}

    void OnDialogClosed()
    {
		TutorialManager.Instance.RemoveHighlight();
		UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Hide();
		TutorialManager.Instance.CurrentState = new TwentyEightLevelTutorialThirdStateBFlow();
    }
	
	public void Next()
	{
		
	}

	public void OnExit()
	{
		Match3Grid.Instance.UnPauseGame();
	}
}

public class TwentyEightLevelTutorialThirdStateBFlow : ITutorialState
{
	private UISwipeArrow swipeArrow;

	public TwentyEightLevelTutorialThirdStateBFlow()
	{
	}

	public void OnEnter()
	{
		// Both handlers are removed again in OnExit, so each subscription made here pairs with one
		// unsubscription.
		Match3Grid.Instance.GotMatch += OnMatch;
		Match3Grid.Instance.RoundComplete += RoundComplete;
		// The allowed swap is grid[7][5] moving left with grid[6][5] moving right; the highlight
		// covers those two tiles plus grid[6][3] and grid[6][4].
		Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[7][5], DragDirection.LEFT, Match3Grid.Instance.grid[6][5], DragDirection.RIGHT);
		swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[7][5], DragDirection.LEFT);
		TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() {Match3Grid.Instance.grid[6][3], Match3Grid.Instance.grid[6][4],
                                                                        Match3Grid.Instance.grid[6][5], Match3Grid.Instance.grid[7][5]});		
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_twentyeight_dialogue_3_bflow"), TutorialAvatarImages.Marshall, true);
	}

    /// <summary>
    /// The grid is unlocked here before the fourth state locks it again for its own swap.
    /// </summary>
    void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new TwentyEightLevelTutorialFourthStateBFlow();
    }
	
	/// <summary>
	/// Clears the highlight, the top dialog and the swipe arrow; the dialog was shown without a
	/// callback, so a click cannot close it.
	/// </summary>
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

public class TwentyEightLevelTutorialFourthStateBFlow : ITutorialState
{
	private UISwipeArrow swipeArrow;
	
	public TwentyEightLevelTutorialFourthStateBFlow()
	{
	}

	public void OnEnter()
	{
		Match3Grid.Instance.GotMatch += OnMatch;
		Match3Grid.Instance.RoundComplete += RoundComplete;
		// Same pattern as the third state with a vertical swap: grid[7][6] down and grid[7][7] up,
		// highlighted together with grid[5][7] and grid[6][7].
		Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[7][6], DragDirection.DOWN, Match3Grid.Instance.grid[7][7], DragDirection.UP);
		swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[7][6], DragDirection.DOWN);
		TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() {Match3Grid.Instance.grid[5][7], Match3Grid.Instance.grid[6][7], 
                                                                        Match3Grid.Instance.grid[7][7], Match3Grid.Instance.grid[7][6]});		
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_twentyeight_dialogue_4_bflow"), TutorialAvatarImages.Marshall, true);
	}

    void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new TwentyEightLevelTutorialFifthStateBFlow();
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

public class TwentyEightLevelTutorialFifthStateBFlow : ITutorialState
{
	public TwentyEightLevelTutorialFifthStateBFlow()
	{
	}

	public void OnEnter()
	{
		Match3Grid.Instance.PauseGame();
		// The targets panel passed to the overlay here is the one OnDialogClosed later restores
		// with RevertTargetPanelParent.
		TutorialManager.Instance.ShowUIOverlay(UIIngame.Instance.UITargets.gameObject);
		UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twentyeight_dialogue_5_bflow"), TutorialAvatarImages.Marshall);
	}

    void OnDialogClosed()
    {
		TutorialManager.Instance.HideUIOverlay();
		UIIngame.Instance.RevertTargetPanelParent();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();
		// Setting CurrentState to null ends the chain; OnExit unpauses, restores hints and calls
		// EndTutorial.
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

/*
 * Runs the last two steps of a level tutorial as ITutorialState objects that hand off by assigning
 * TutorialManager.Instance.CurrentState. The fourth state locks the grid to one scripted swap and
 * shows a swipe arrow, a tile highlight and a prompt. It clears those on a match and moves on when
 * the grid raises RoundComplete. The fifth state pauses the game and passes the tutorial panel,
 * targets panel and boss health bar to ShowOverlay. It ends the tutorial when its dialog is
 * dismissed.
 */
using UnityEngine;
using System.Collections.Generic;
using MarchingBytes;

public class TwelfthLevelTutorialfourthStateBFlow : ITutorialState
{
	private UISwipeArrow swipeArrow;

	public TwelfthLevelTutorialfourthStateBFlow()
	{
	}

	public void OnEnter()
	{		
		Match3Grid.Instance.GotMatch += OnMatch;
		Match3Grid.Instance.RoundComplete += RoundComplete;
		// Only grid[2][1] moving up with grid[2][0] moving down is allowed; both tiles are also in
		// the highlight set, next to grid[3][0] and grid[4][0].
		Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[2][1], DragDirection.UP, Match3Grid.Instance.grid[2][0], DragDirection.DOWN);
		swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[2][1], DragDirection.UP);
		TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() {Match3Grid.Instance.grid[2][0], Match3Grid.Instance.grid[2][1], 
																		Match3Grid.Instance.grid[3][0], Match3Grid.Instance.grid[4][0]});		
		// With a null callback and shouldSwipe true, the dialog hides its next arrow and never
		// closes on a click, so OnMatch has to hide it.
		UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleBottom.Show(null, LocalizationManager.GetString("tutorial_twelve_dialogue_4_B_Flow"), TutorialAvatarImages.Marshall, true);
	}

    void RoundComplete()
    {
		Match3Grid.Instance.GridInput.UnlockGrid();
		TutorialManager.Instance.CurrentState = new TwelfthLevelTutorialFifthStateBFlow();
    }
	
	void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
	{
		TutorialManager.Instance.RemoveHighlight();			
		UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleBottom.Hide();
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

public class TwelfthLevelTutorialFifthStateBFlow : ITutorialState
{
	private GameObject healthBar;
	
	public TwelfthLevelTutorialFifthStateBFlow()
	{
	}

	public void OnEnter()
	{
		Match3Grid.Instance.PauseGame();
		// Kept in a field so OnDialogClosed can hand the same object back to
		// RevertHealthBarParent.
		healthBar = UIIngame.Instance.UIBosses.HealthBarBoss;
		List<GameObject> overlayObjects = new List<GameObject>() {UIIngame.Instance.UiTutorialPanel.gameObject, UIIngame.Instance.UITargets.gameObject, healthBar}; 
		
		UIIngame.Instance.ShowOverlay(overlayObjects);
		UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twelve_dialogue_5_B_Flow"), TutorialAvatarImages.Marshall);
	}

    void OnDialogClosed()
    {
		TutorialManager.Instance.HideUIOverlay();
		UIIngame.Instance.RevertHealthBarParent(healthBar);
		UIIngame.Instance.RevertTargetPanelParent();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Hide();
		// A null CurrentState ends the sequence; OnExit then unpauses, turns hints back on and
		// calls EndTutorial.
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

/*
 * This is the fourth step of the thirty-fourth-level tutorial: it guides one vertical swap between
 * [2][2] and [2][1] and moves to the fifth state when the round finishes. On entry it hooks the
 * grid's match and round events, locks input, and adds an arrow, a highlight and a dialogue. The
 * match removes those cues, and the finished round unlocks input and switches state. OnExit
 * removes both handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ThirtyFourthLevelTutorialFourthState : ITutorialState
{
	private UISwipeArrow swipeArrow;

	#region ITutorialState implementation

	public void OnEnter()
	{
		Match3Grid.Instance.GotMatch += OnMatch;
		Match3Grid.Instance.RoundComplete += RoundComplete;

		Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[2][2], DragDirection.UP, Match3Grid.Instance.grid[2][1],
		                                           DragDirection.DOWN);

		swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[2][2], DragDirection.UP);

		// The highlight covers [2][2], which is dragged UP, and [2][1], where that drag lands,
		// together with [3][1] and [4][1], which share the second index with the landing cell.
		TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>
			{
				Match3Grid.Instance.grid [2] [2],
				Match3Grid.Instance.grid [2] [1],
				Match3Grid.Instance.grid [3] [1],
				Match3Grid.Instance.grid [4] [1]
			});

		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_thirtyFoure_dialogue_4"), TutorialAvatarImages.Ellie, true);
	}

	private void RoundComplete()
	{
		Match3Grid.Instance.GridInput.UnlockGrid();

		TutorialManager.Instance.CurrentState = new ThirtyFourthLevelTutorialFifthState();
	}

	private void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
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

	public void OnExit()
	{
		Match3Grid.Instance.GotMatch -= OnMatch;
		Match3Grid.Instance.RoundComplete -= RoundComplete;
	}

	#endregion
}

/*
 * This is the first step of a tutorial that guides one vertical swap and then hands on to
 * ThirteenthTutorialSecondState. On entry it brings the tutorial panel to the front, starts the
 * tutorial, hooks the grid's match and round events, locks input to a single swap and turns hints
 * off. A match removes the cues, and the finished round unlocks input and switches state. OnExit
 * removes both handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ThirteenthLeveTutorial : ITutorialState
{
	private UISwipeArrow swipeArrow;

	#region ITutorialState implementation

	public void OnEnter()
	{
		TutorialManager.Instance.SetPanelAsLastSibling();
		TutorialManager.Instance.StartTutorial();

		Match3Grid.Instance.GotMatch += OnMatch;
		Match3Grid.Instance.RoundComplete += RoundComplete;

		// [5][2] and [5][3] differ by one in the second index, so DOWN from the first and UP from
		// the second describe the same swap.
		Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[5][2], DragDirection.DOWN,
		                                           Match3Grid.Instance.grid[5][3], DragDirection.UP);

		swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[5][2], DragDirection.DOWN);

		TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>
			{
				Match3Grid.Instance.grid [5] [2],
				Match3Grid.Instance.grid [3] [3],
				Match3Grid.Instance.grid [4] [3],
				Match3Grid.Instance.grid [5] [3]
			});

		Match3Grid.Instance.ShowHints = false;

		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_thirteen_dialogue_1"), TutorialAvatarImages.Marshall, true);
	}

	private void RoundComplete()
	{
		Match3Grid.Instance.GridInput.UnlockGrid();
		TutorialManager.Instance.CurrentState = new ThirteenthTutorialSecondState();
	}

	public void Next()
	{
	}

	public void OnExit()
	{
		Match3Grid.Instance.GotMatch -= OnMatch;
		Match3Grid.Instance.RoundComplete -= RoundComplete;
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

	#endregion
}

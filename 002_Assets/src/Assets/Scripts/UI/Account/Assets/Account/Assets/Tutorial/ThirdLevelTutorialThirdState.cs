/*
 * Runs one guided swap of a match-three tutorial and then ends the tutorial. On entry it
 * subscribes to the grid's match and round events, limits input to one swap, and adds an arrow, a
 * highlight and a top dialogue. The first match clears those cues. When the round finishes, input
 * is unlocked and both handlers are removed.
 */
using System;
using System.Collections.Generic;
using Ionic.Zlib;
using UnityEngine;

public class ThirdLevelTutorialThirdState : ITutorialState
{
	private UISwipeArrow swipeArrow;

	#region ITutorialState implementation

	public void OnEnter()
	{
		Match3Grid.Instance.GotMatch += OnMatch;
		Match3Grid.Instance.RoundComplete += RoundComplete;

		// Only the swap between [2][4] and [3][4] is allowed, from either end. The two cells
		// differ by one in the first index, which matches RIGHT from the first and LEFT from the
		// second.
		Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[2][4], DragDirection.RIGHT, Match3Grid.Instance.grid[3][4], DragDirection.LEFT);

		swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[2][4], DragDirection.RIGHT);

		TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>
			{
				Match3Grid.Instance.grid [2] [4],
				Match3Grid.Instance.grid [3] [4],
				Match3Grid.Instance.grid [3] [3],
				Match3Grid.Instance.grid [3] [5]
			});


		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_three_dialogue_2"), TutorialAvatarImages.Ellie, true);
    }

	private void RoundComplete()
	{
		Match3Grid.Instance.GridInput.UnlockGrid();

		TutorialManager.Instance.HideUIOverlay();
		Match3Grid.Instance.ShowHints = true;
		TutorialManager.Instance.EndTutorial();

		// The handlers are removed here rather than in the empty OnExit, so they stay attached
		// until a round completes.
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

    public void Next()
	{
	}

	public void OnExit()
	{
	}

	#endregion
}

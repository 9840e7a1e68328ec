/*
 * This opening step of the thirty-fourth-level tutorial brings the panel forward, starts the
 * tutorial, turns hints off, pauses the game and highlights tile [0][1] under a dialogue. Closing
 * the dialogue clears the state, hides the cues and moves to the second state with the game still
 * paused.
 */
using UnityEngine;

public class ThirtyFourthLevelTutorialInitialState : ITutorialState
{
	public void OnEnter()
	{
        TutorialManager.Instance.SetPanelAsLastSibling();
        TutorialManager.Instance.StartTutorial();

		Match3Grid.Instance.ShowHints = false;

		Match3Grid.Instance.PauseGame();

		TutorialManager.Instance.HighlightTiles(new System.Collections.Generic.List<M3BaseTile>
			{
				Match3Grid.Instance.grid [0] [1]
			});

		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_thirtyFoure_dialogue_1"), TutorialAvatarImages.CandyKing, false);
	}

	private void OnDialogClosed()
	{
		TutorialManager.Instance.CurrentState = null;

		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
		TutorialManager.Instance.RemoveHighlight();

		TutorialManager.Instance.CurrentState = new ThirtyFourthLevelTutorialSecondState();
	}

	public void Next()
	{
	}

	public void OnExit()
	{
	}
}

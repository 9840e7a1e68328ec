/*
 * This is the last step of the thirty-fourth-level tutorial: it shows an overlay with no target
 * and a dialogue, and closing the dialogue clears the state and hides both. OnExit unpauses the
 * game, turns hints back on and ends the tutorial.
 */
using UnityEngine;

public class ThirtyFourthLevelTutorialSixthState : ITutorialState
{
	public void OnEnter()
	{
		TutorialManager.Instance.ShowUIOverlay(null);
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_thirtyFoure_dialogue_6"), TutorialAvatarImages.Ellie, false);
	}

	private void OnDialogClosed()
	{
		TutorialManager.Instance.CurrentState = null;

        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
		TutorialManager.Instance.HideUIOverlay();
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

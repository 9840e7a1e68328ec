/*
 * This is the closing step of the thirty-third-level BFlow tutorial. It pauses the game, puts the
 * parent of the fourth Boosters entry under an overlay, and shows a middle dialogue. Closing the
 * dialogue hides both, reverts the booster's parent and clears the state. OnExit marks this
 * level's tutorial as shown, ends the tutorial, restores hints and unpauses.
 */
using DefaultNamespace;
using UnityEngine;
using UnityEngine.UI;

public class ThirtyThirdLevelTutorialFourthStateBFlow : ITutorialState
{
	private GameObject booster;
	private Button button;
	private UIBooster uiBooster;

	public void OnEnter()
	{
		Match3Grid.Instance.PauseGame();

		booster = UIIngame.Instance.UIBoosts.Boosters[3].transform.parent.gameObject;
		button = booster.GetComponentInChildren<Button>();

		uiBooster = booster.GetComponentInChildren<UIBooster>();

		TutorialManager.Instance.ShowUIOverlay(booster);
		UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_thirtythird_dialogue_4_bflow"), TutorialAvatarImages.Marshall, false);
	}

	private void OnDialogClosed()
	{
		TutorialManager.Instance.HideUIOverlay();
		UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Hide();
		UIIngame.Instance.RevertBoosterParent(booster);

		TutorialManager.Instance.CurrentState = null;
	}

	public void Next()
	{
	}

	public void OnExit()
	{
		// The key is built from the level number: a level number of 33 gives
		// "Tutorial33HasBeenShown", stored with the value "true".
		PlayerPrefs.SetString("Tutorial" + Match3Grid.Instance.currentLevel.LevelNumber + "HasBeenShown", "true");
		TutorialManager.Instance.EndTutorial();
		Match3Grid.Instance.ShowHints = true;
		Match3Grid.Instance.UnPauseGame();
	}
}

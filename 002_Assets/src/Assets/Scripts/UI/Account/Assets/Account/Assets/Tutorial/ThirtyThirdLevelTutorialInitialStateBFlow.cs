/*
 * This is the first step of the thirty-third-level BFlow tutorial. It starts the tutorial, pauses
 * the game, turns hints off and makes sure a Swap boost is owned. It puts the booster slot under
 * an overlay, enables its button and parents the finger pointer to it. Next undoes that setup,
 * activates the Swap booster for the tutorial and passes on to the second state, whose OnEnter
 * repositions the same pointer.
 */
using Assets.Account;
using DefaultNamespace;
using UnityEngine;
using UnityEngine.Assertions.Comparers;
using UnityEngine.UI;

public class ThirtyThirdLevelTutorialInitialStateBFlow : ITutorialState
{
	private GameObject booster;
	private Button button;
	private UIBooster uiBooster;
	private GameObject fingerPointer;
	private Transform fingerPointerParent;

	public void OnEnter()
	{
		TutorialManager.Instance.StartTutorial();

		Match3Grid.Instance.PauseGame();
		Match3Grid.Instance.ShowHints = false;

		// One Swap boost is granted only when the count is below one, so a player who already owns
		// one gets none.
		if (CBBoostManager.Instance.GetAmountOfBoosts(IngameBoosts.Swap) < 1)
		{
			Account.Instance.User.AddBoost(IngameBoosts.Swap.Id(), TutorialManager.Instance.BoostIsUppdated, 1);
		}

		booster = UIIngame.Instance.UIBoosts.Boosters[3].transform.parent.gameObject;
		button = booster.GetComponentInChildren<Button>();
		button.interactable = true;
		uiBooster = booster.GetComponentInChildren<UIBooster>();

		fingerPointer = UIIngame.Instance.UiTutorialPanel.FingerPointer;

		TutorialManager.Instance.ShowUIOverlay(booster);

		// The pointer's original parent is saved before reparenting so that Next can put it back.
		fingerPointerParent = UIIngame.Instance.UiTutorialPanel.FingerPointer.transform.parent;
		fingerPointer.transform.SetParent(booster.transform);

		RectTransform rectTransform = fingerPointer.GetComponent<RectTransform>();

		rectTransform.localEulerAngles = new Vector3(0, 0, 225);
		rectTransform.localPosition = new Vector3(20, 140, 0);
		fingerPointer.transform.localScale = Vector3.one * 0.8f;
		fingerPointer.SetActive(true);

        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(null, LocalizationManager.GetString("tutorial_thirtythird_dialogue_1_bflow"), TutorialAvatarImages.Marshall, true);
	}

	private void OnDialogClosed()
	{
    }

	public void Next()
	{
		UIIngame.Instance.RevertBoosterParent(booster);

		TutorialManager.Instance.HideUIOverlay();

		button.interactable = false;
		fingerPointer.transform.SetParent(fingerPointerParent);

		fingerPointer.SetActive(false);
		UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Hide();

		uiBooster.ActivateTutorialBooster(IngameBoosts.Swap);

		TutorialManager.Instance.CurrentState = new ThirtyThirdLevelTutorialSecondStateBFlow();
	}

	public void OnExit()
	{
		Match3Grid.Instance.UnPauseGame();
	}
}

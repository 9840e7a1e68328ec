/*
 * This is the second step of the thirty-fourth-level tutorial. It aims the shared pointer at tile
 * [0][1], keeps that tile highlighted and shows a dialogue. Closing the dialogue unpauses the game
 * that the initial state paused, hides the pointer and dialogue, and passes on to the third state.
 */
using UnityEngine;

public class ThirtyFourthLevelTutorialSecondState : ITutorialState
{
	private GameObject pointer;

	public void OnEnter()
	{
		pointer = UIIngame.Instance.UiTutorialPanel.Pointer;
		pointer.SetActive(true);

		pointer.transform.localEulerAngles = new Vector3(0, 180, 265);

		RectTransform rectTransform = pointer.GetComponent<RectTransform>();
		rectTransform.anchorMin = Vector2.one * 0.5f;
		rectTransform.anchorMax = Vector2.one * 0.5f;
		rectTransform.pivot = new Vector2(0f, 1f);
		// The anchoring and pivot are the same as in the fifth state; only the x offset differs,
		// -260 here against -171 there.
		rectTransform.anchoredPosition = new Vector3(-260, 58, 0);


        TutorialManager.Instance.HighlightTiles(new System.Collections.Generic.List<M3BaseTile>
		{
			Match3Grid.Instance.grid [0] [1]
		});

        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_thirtyFoure_dialogue_2"), TutorialAvatarImages.Ellie, false);
	}

	private void OnDialogClosed()
	{
		TutorialManager.Instance.RemoveHighlight();
		Match3Grid.Instance.UnPauseGame();

		pointer.SetActive(false);
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();

		TutorialManager.Instance.CurrentState = new ThirtyFourthLevelTutorialThirdState();
	}

	public void Next()
	{
	}

	public void OnExit()
	{
	}
}

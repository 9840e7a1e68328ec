/*
 * This paused step highlights tile [1][1], aims the shared pointer at it and shows a dialogue.
 * Closing the dialogue clears the cues and moves on to ThirtyFourthLevelTutorialSixthState. The
 * game stays paused into that state, whose OnExit unpauses it.
 */
using UnityEngine;

public class ThirtyFourthLevelTutorialFifthState : ITutorialState
{
	private GameObject pointer;

	public void OnEnter()
	{
		Match3Grid.Instance.PauseGame();

		TutorialManager.Instance.HighlightTiles(new System.Collections.Generic.List<M3BaseTile>
			{
				Match3Grid.Instance.grid [1] [1]
			});

		pointer = UIIngame.Instance.UiTutorialPanel.Pointer;
		pointer.SetActive(true);

		pointer.transform.localEulerAngles = new Vector3(0, 180, 265);

		RectTransform rectTransform = pointer.GetComponent<RectTransform>();
		// Both anchors sit at the parent's centre, so anchoredPosition is an offset from that
		// centre. With the top-left pivot, (-171, 58) places the pointer's top-left corner there.
		rectTransform.anchorMin = Vector2.one * 0.5f;
		rectTransform.anchorMax = Vector2.one * 0.5f;
		rectTransform.pivot = new Vector2(0f, 1f);
		rectTransform.anchoredPosition = new Vector3(-171, 58, 0);

		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_thirtyFoure_dialogue_5"), TutorialAvatarImages.Marshall, false);
	}

	private void OnDialogClosed()
	{
		TutorialManager.Instance.CurrentState = null;

		pointer.SetActive(false);
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
		UIIngame.Instance.UiTutorialPanel.Pointer.SetActive(false);

		TutorialManager.Instance.RemoveHighlight();

		TutorialManager.Instance.CurrentState = new ThirtyFourthLevelTutorialSixthState();
	}

	public void Next()
	{
	}

	public void OnExit()
	{
	}
}

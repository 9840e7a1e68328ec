/*
 * This is the second step of the BFlow tutorial. It turns the finger pointer on at a new offset
 * and scale, locks input to tile [6][5] with no drag direction, highlights that tile and shows a
 * top dialogue. Next removes the highlight, unlocks input, hides the dialogue and pointer, and
 * passes on to the third state.
 */
using DefaultNamespace;
using UnityEngine;

public class ThirtyThirdLevelTutorialSecondStateBFlow : ITutorialState
{
	public void OnEnter()
	{
		RectTransform rectTransform = UIIngame.Instance.UiTutorialPanel.FingerPointer.GetComponent<RectTransform>();
		rectTransform.anchorMin = Vector2.one * 0.5f;
		rectTransform.anchorMax = Vector2.one * 0.5f;
		rectTransform.pivot = new Vector2(0f, 1f);
		rectTransform.localEulerAngles = new Vector3(0, 0, 225);
		// localPosition (160, -140) is measured from the parent's pivot. The third state repeats
		// these settings with y at -200.
		rectTransform.localPosition = new Vector3(160, -140, 0);
		UIIngame.Instance.UiTutorialPanel.FingerPointer.transform.localScale = Vector3.one * 0.6f;
		UIIngame.Instance.UiTutorialPanel.FingerPointer.SetActive(true);

		// Unlike the swap steps, no second tile is given here: the call passes null with NONE.
		Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[6][5], DragDirection.NONE, null, DragDirection.NONE);
		TutorialManager.Instance.HighlightTiles(new System.Collections.Generic.List<M3BaseTile>
		{
			Match3Grid.Instance.grid [6] [5]
		});

		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_thirtythird_dialogue_2_bflow"), TutorialAvatarImages.Marshall, true);
	}

	public void Next()
	{
		TutorialManager.Instance.RemoveHighlight();

		Match3Grid.Instance.GridInput.UnlockGrid();
		UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
		UIIngame.Instance.UiTutorialPanel.FingerPointer.SetActive(false);

		TutorialManager.Instance.CurrentState = new ThirtyThirdLevelTutorialThirdStateBFlow();
	}

	public void OnExit()
	{
	}
}

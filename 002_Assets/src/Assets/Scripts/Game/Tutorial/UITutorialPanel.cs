/*
 * Holds the tutorial overlay's dialogs and pointers. It lets callers move the panel to the front
 * or back among its siblings, place the modifiable dialog anywhere on its parent, and hide every
 * dialog at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITutorialPanel : MonoBehaviour {

	public GameObject HighlightOverlay;
	public GameObject Pointer;
	public GameObject FingerPointer;
	public UITutorialDialog TutorialDialogMiddleBottom;
	public UITutorialDialog TutorialDialogMiddle;
	public UITutorialDialog TutorialDialogMiddleTop;
	public UITutorialDialog TutorialDialogTop;
	public UITutorialDialog TutorialDialogTopRight;
	public UITutorialDialog TutorialDialogBottom;
	public UITutorialDialog TutorialDialogBottom2;
	public UITutorialDialog TutorialDialogModifiable;

	/// <summary>
	/// Under one parent, the last sibling draws on top of the others and the first sibling draws
	/// behind them.
	/// </summary>
	public void SetAsLastSibling()
	{
		transform.SetAsLastSibling();
	}
	public void SetAsFirstSibling()
	{
		transform.SetAsFirstSibling();
	}

	public void ShowOnPosition(float x, float y, Action callback, string text = null, TutorialAvatarImages avatar = TutorialAvatarImages.Marshall, bool shouldSwipe = false)
	{
		var trans = TutorialDialogModifiable.GetComponent<RectTransform>();
		var panelRect = trans.parent as RectTransform;
		var width = panelRect.rect.width;
		var height = panelRect.rect.height;
		// x and y are fractions of the parent's size, measured right and down; x 0.5 and y 0.25 on
		// an 800 by 600 parent give (400, -150).
		trans.anchoredPosition = new Vector2(width * x, -height * y);
		TutorialDialogModifiable.Show(callback, text, avatar, shouldSwipe);
	}

	/// <summary>
	/// The highlight overlay and the pointers are not touched here.
	/// </summary>
	public void HideAll()
	{
		TutorialDialogMiddleBottom.Hide();
		TutorialDialogMiddle.Hide();
		TutorialDialogMiddleTop.Hide();
		TutorialDialogTop.Hide();
		TutorialDialogTopRight.Hide();
		TutorialDialogBottom.Hide();
		TutorialDialogBottom2.Hide();
		TutorialDialogModifiable.Hide();
	}
}

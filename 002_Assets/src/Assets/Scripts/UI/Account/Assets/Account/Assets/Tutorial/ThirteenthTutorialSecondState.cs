/*
 * This is the final step of the thirteenth-level tutorial. It pauses the game and puts the
 * collected-ingredients panel under an overlay, with the pointer and a dialogue, and closing the
 * dialogue clears the current state. OnExit undoes the setup: it restores the image colour saved
 * on entry, shows hints again, ends the tutorial and unpauses.
 */
using DefaultNamespace;
using UnityEngine;
using UnityEngine.UI;

public class ThirteenthTutorialSecondState : ITutorialState
{
	/// <summary>
	/// This holds the colour of the first Image found under the panel before OnEnter set it to
	/// white. OnExit writes it back, so OnEnter must run first.
	/// </summary>
	private Color oldColor;

	#region ITutorialState implementation

	public void OnEnter()
	{
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_thirteen_dialogue_2"), TutorialAvatarImages.Marshall, false);
		UIIngame.Instance.UiTutorialPanel.Pointer.SetActive(true);

		var topImage = UIIngame.Instance.UICollectedIngredientsPanel.gameObject.GetComponentInChildren<Image>();
		oldColor = topImage.color;

		topImage.color = Color.white;

		TutorialManager.Instance.ShowUIOverlay(UIIngame.Instance.UICollectedIngredientsPanel.gameObject);
		Match3Grid.Instance.PauseGame();
	}

	private void OnDialogClosed()
	{
		TutorialManager.Instance.CurrentState = null;
	}

	public void Next()
	{
	}

	public void OnExit()
	{
		var topImage = UIIngame.Instance.UICollectedIngredientsPanel.gameObject.GetComponentInChildren<Image>();

		UIIngame.Instance.UiTutorialPanel.Pointer.SetActive(false);
		topImage.color = oldColor;

		Match3Grid.Instance.ShowHints = true;

		UIIngame.Instance.RevertTargetPanelParent();
		UIIngame.Instance.RevertTargetPanelParent();

		TutorialManager.Instance.HideUIOverlay();
		TutorialManager.Instance.EndTutorial();

		Match3Grid.Instance.UnPauseGame();
	}

	#endregion
}

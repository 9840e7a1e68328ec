// The tutorials' objects in the scene table: the in-game tutorial panel's dialogs (text, avatar, next arrow);
// a tap on a dialog is a tap on the screen.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void Tutorials(string scene)
		{
			if (scene == "Match3Scene")
			{
				TutorialPanel(Object.FindObjectOfType<UIIngame>());
			}
		}

		static void TutorialPanel(UIIngame ui)
		{
			UITutorialPanel panel = ui.UiTutorialPanel;
			panel.TutorialDialogMiddleBottom = Dialog("TutorialDialogMiddleBottom", panel);
			panel.TutorialDialogMiddle = Dialog("TutorialDialogMiddle", panel);
			panel.TutorialDialogMiddleTop = Dialog("TutorialDialogMiddleTop", panel);
			panel.TutorialDialogTop = Dialog("TutorialDialogTop", panel);
			panel.TutorialDialogTopRight = Dialog("TutorialDialogTopRight", panel);
			panel.TutorialDialogBottom = Dialog("TutorialDialogBottom", panel);
			panel.TutorialDialogBottom2 = Dialog("TutorialDialogBottom2", panel);
			panel.TutorialDialogModifiable = Dialog("TutorialDialogModifiable", panel);
		}

		/// <summary>A hidden dialog: its text and avatars; a tap on it is a tap anywhere on the screen, which is what it waits for.</summary>
		static UITutorialDialog Dialog(string name, UITutorialPanel panel)
		{
			var dialog = Add<UITutorialDialog>(name, panel.gameObject);
			dialog.gameObject.SetActive(false);
			Wire(dialog.gameObject, TapScreen);
			return dialog;
		}

		public static void TapScreen()
		{
			Engine.PointerDown(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
			Engine.Frame();
			Engine.PointerUp();
		}
	}
}

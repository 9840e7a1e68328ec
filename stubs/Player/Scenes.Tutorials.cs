// The tutorials' objects in the scene table: the in-game tutorial panel's dialogs (text, avatar, next arrow),
// a tap on a dialog is a tap on the screen; the swipe arrow a state shows, put in words; the pointer next to a dialog.
using UnityEngine;
using UnityEngine.UI;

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
			Add<Text>("SwipeArrow", panel.gameObject).gameObject.AddComponent<SwipeArrowText>();
			// The arrow a state shows next to a dialog (level 17): hidden until then.
			Text pointer = Add<Text>("Pointer", panel.gameObject);
			pointer.text = "shown";
			panel.Pointer = pointer.gameObject;
			panel.Pointer.SetActive(false);
		}

		/// <summary>A hidden dialog: its text and avatars; a tap on it is a tap anywhere on the screen, which is what it waits for.</summary>
		static UITutorialDialog Dialog(string name, UITutorialPanel panel)
		{
			var dialog = Add<UITutorialDialog>(name, panel.gameObject);
			dialog.gameObject.SetActive(false);
			Wire(dialog.gameObject, TapScreen);
			return dialog;
		}

		static void TapScreen()
		{
			Engine.PointerDown(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
			Engine.Frame();
			Engine.PointerUp();
		}
	}

	/// <summary>What the tutorial's swipe arrow shows: the cell it points from and its direction, as the swipe command takes them.</summary>
	public class SwipeArrowText : MonoBehaviour
	{
		void LateUpdate()
		{
			UISwipeArrow arrow = transform.parent.GetComponentInChildren<UISwipeArrow>();
			M3BaseTile tile = Match3Grid.Instance.GridInput.allowedTileOne;
			string text = "";
			if (arrow != null && tile != null)
			{
				float z = arrow.transform.localEulerAngles.z;
				text = "swipe " + tile.gridX + " " + tile.gridY + " " + (z > 45f && z < 135f ? "up" : z > 135f && z < 225f ? "left" : z > 225f && z < 315f ? "down" : "right");
			}
			GetComponent<Text>().text = text;
		}
	}
}

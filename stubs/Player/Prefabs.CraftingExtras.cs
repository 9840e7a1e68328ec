// The crafting and extras prefabs of the player stand-in: the settings popup, the bakery (SecondaryMechanicCanvas with
// its bowls, recipes and ingredients), the bakery's locked and recipe-complete popups.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void CraftingExtras(Dictionary<string, Func<GameObject>> table)
		{
			table["SettingsCanvas"] = Settings;
		}

		static GameObject Settings()
		{
			var menu = Popup<UISettingsMenu>("SettingsCanvas");
			GameObject go = menu.gameObject;
			menu.SoundToggle = Toggle("SoundToggle", menu, "ToggleSound");
			menu.MusicToggle = Toggle("MusicToggle", menu, "ToggleMusic");
			menu.NotificationToggle = Toggle("NotificationToggle", menu, "ToggleNotifications");
			menu.SoundCheckmarkV = Checkmark("Sound", menu.SoundToggle);
			menu.MusicCheckmarkV = Checkmark("Music", menu.MusicToggle);
			menu.NotificationSoundCheckmarkV = Checkmark("Notifications", menu.NotificationToggle);
			menu.SupportIDText = Obj("SupportID", go).AddComponent<Text>();
			menu.VersionText = Obj("Version", go).AddComponent<Text>();
			menu.ToggleGameCenterButtonText = Obj("GooglePlay", go).AddComponent<Text>();
			Tap(menu.ToggleGameCenterButtonText.gameObject, menu, "ToogleGameCenter");
			menu.FacebookConnectedPanel = HiddenChild("FacebookConnected", go);
			menu.FacebookNameText = Obj("FacebookName", menu.FacebookConnectedPanel).AddComponent<Text>();
			menu.FacebookDisconnectedPanel = HiddenChild("FacebookDisconnected", go);
			Tap(Obj("ConnectButton", menu.FacebookDisconnectedPanel), menu, "ConnectToFacebook");
			menu.GameCenterPanel = HiddenChild("GooglePlayPanel", go);
			menu.AuthenticationIssuePanel = HiddenChild("AuthenticationIssue", go);
			Tap(Obj("CloseButton", go), menu, "Close");
			return go;
		}

		static Toggle Toggle(string name, Component target, string method)
		{
			var toggle = Obj(name, target.gameObject).AddComponent<Toggle>();
			Tap(toggle.gameObject, target, method);
			return toggle;
		}

		/// <summary>A toggle's check mark, shown while the setting is on.</summary>
		static GameObject Checkmark(string setting, Toggle toggle)
		{
			var mark = Obj(setting + "Checkmark", toggle.gameObject).AddComponent<Text>();
			mark.text = setting + " on";
			return mark.gameObject;
		}

		/// <summary>A button or toggle of a prefab calling its component's method, as the prefab's event would.</summary>
		static void Tap(GameObject button, Component target, string method)
		{
			var relay = button.AddComponent<TapRelay>();
			relay.Target = target;
			relay.Method = method;
		}
	}

	/// <summary>A prefab button's event (its target and method, a toggle passing its state), wired when the copy wakes.</summary>
	public class TapRelay : MonoBehaviour
	{
		public Component Target;
		public string Method;

		void Awake()
		{
			Scenes.Wire(gameObject, () =>
			{
				Toggle toggle = GetComponent<Toggle>();
				Target.GetType().GetMethod(Method).Invoke(Target, toggle != null ? new object[] { toggle.isOn } : null);
			});
		}
	}
}

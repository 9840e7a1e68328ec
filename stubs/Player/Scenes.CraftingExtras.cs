// The crafting and extras objects of the player's scenes: on the world map the daily bonus wheel's spin button and
// won panel, the settings button, the bakery panel (SecondaryMechanicPanel); the MainMenu scene that the map's back
// key loads, with its quit popup.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static partial void CraftingExtras(string scene)
		{
			if (scene == "WorldScene")
			{
				WorldExtras();
			}
		}

		static partial void CraftingExtras(Dictionary<string, Action> table)
		{
			table["MainMenu"] = MainMenu;
			// The player logs each sound and music that starts at a volume that is heard.
			AudioSource.LogPlays = true;
		}

		/// <summary>The main menu that the map's back key loads: its quit popup, open.</summary>
		static void MainMenu()
		{
			Camera();
			var quit = Prefabs.Popup<UIQuitPopup>("QuitCanvas");
			Wire(Obj("QuitButton", quit.gameObject), quit.QuitButton);
			Wire(Obj("CloseButton", quit.gameObject), quit.Close);
		}

		static void WorldExtras()
		{
			GameObject ui = GameObject.Find("WorldMapUI");
			var mapUI = ui.GetComponent<WorldMapUI>();
			mapUI.UICamera = GameObject.Find("Main Camera").GetComponent<UnityEngine.Camera>();
			Wire(Obj("SettingsButton", ui), mapUI.ShowSettings);

			var daily = ui.GetComponentInChildren<DailyBonus>();
			Wire(daily.SpinButtonObject, daily.Spin);
			daily.WonPanel = Obj("WonPanel", daily.MainPanel);
			daily.PriceContainerBase.WonPanelText = Obj("WonText", daily.WonPanel).AddComponent<Text>();

			var panel = Obj("SecondaryMechanicsPanel", ui).AddComponent<SecondaryMechanicPanel>();
			mapUI.SecondaryMechanicsPanel = panel.gameObject;
			panel.NotificationText = Obj("BakeryNotice", panel.gameObject).AddComponent<Text>();
			panel.Notification = panel.NotificationText.transform;
			panel.IconPlaceHolder = Obj("BakeryIcon", panel.gameObject);
			panel.IconPlaceHolderLocked = Obj("BakeryIconLocked", panel.gameObject);
			Wire(panel.IconPlaceHolder, panel.Open);
			Wire(panel.IconPlaceHolderLocked, panel.OpenLockedPopup);
		}
	}
}

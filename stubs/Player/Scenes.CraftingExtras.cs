// The crafting and extras objects of the player's scenes: on the world map the daily bonus wheel's spin button and
// won panel, the settings button, the bakery panel (SecondaryMechanicPanel), the hidden treasure chest; the board's
// debug panel and its count of ingredients collected; the MainMenu scene that the map's back key loads, with its quit popup.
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
			if (scene == "Match3Scene")
			{
				DebugPanel();
				// The count of ingredients collected in the level, shown from the first one, and its icon (level 13's tutorial lights it).
				var collected = GameObject.Find("CollectIngredientsPanel").GetComponent<UICollectIngredientsPanel>();
				collected.Amount = Obj("IngredientsCollected", collected.gameObject).AddComponent<Text>();
				Obj("IngredientsIcon", collected.gameObject).AddComponent<Image>();
			}
		}

		/// <summary>The development build's debug panel on the board: a button opens it; level switch, bot, finish, close.</summary>
		static void DebugPanel()
		{
			var canvas = Obj("DebugCanvas");
			canvas.AddComponent<Canvas>();
			var gui = Obj("DebugGUI", canvas).AddComponent<DebugGUI>();
			Wire(Obj("DebugButton", canvas), gui.OnBtnOpen);
			Wire(Obj("DebugNextLevel", gui.gameObject), () => gui.OnBtnChangeLevel(1));
			Wire(Obj("DebugPrevLevel", gui.gameObject), () => gui.OnBtnChangeLevel(-1));
			Wire(Obj("DebugBot", gui.gameObject), gui.OnBtnToggleBot);
			Wire(Obj("DebugFinish", gui.gameObject), gui.OnBtnFinish);
			Wire(Obj("DebugClose", gui.gameObject), gui.OnBtnClose);
			gui.gameObject.SetActive(false);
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
			mapUI.SecondaryMechanicsPanel = mapUI.SecondaryMechanicsButton = panel.gameObject;
			panel.NotificationText = Obj("BakeryNotice", panel.gameObject).AddComponent<Text>();
			panel.Notification = panel.NotificationText.transform;
			panel.IconPlaceHolder = Obj("BakeryIcon", panel.gameObject);
			panel.IconPlaceHolderLocked = Obj("BakeryIconLocked", panel.gameObject);
			Wire(panel.IconPlaceHolder, panel.Open);
			Wire(panel.IconPlaceHolderLocked, panel.OpenLockedPopup);

			mapUI.HiddenTreasurePopup = HiddenTreasure(ui);

			// The map's tutorial panel: the bakery's introduction after level 13 (its dialog, the overlay behind), which ends
			// on the level info's boosters and Play (the level info's dialog).
			var tutorial = Obj("MapTutorialPanel", ui).AddComponent<UITutorialPanel>();
			tutorial.TutorialDialogMiddle = Dialog("MapTutorialDialog", tutorial);
			mapUI.TutorialPanel = tutorial;
			mapUI.PreLevelUI.TutorialDialog = Dialog("PreLevelTutorialDialog", tutorial);
		}

		/// <summary>The hidden treasure chest: its cost, five prize slots, the prize that flies out, buy, claim and close.</summary>
		static HiddenTreasurePopup HiddenTreasure(GameObject ui)
		{
			var go = Obj("HiddenTreasurePopup", ui);
			go.AddComponent<Animator>();
			var chest = go.AddComponent<HiddenTreasurePopup>();
			chest.CostText = Obj("TreasureCost", go).AddComponent<Text>();
			var flying = Obj("TreasurePrize", go);
			flying.SetActive(false);
			flying.AddComponent<Animator>().Events = new[] { "show:Destroy" };
			flying.AddComponent<PlayOnEnable>().State = "show";
			flying.AddComponent<TreasureItemContainer>().ItemText = Obj("PrizeText", flying).AddComponent<Text>();
			chest.ItemContainerPrefab = flying;
			chest.Slots = new TreasureItemContainer[5];
			for (int i = 0; i < 5; i++)
			{
				var slot = Obj("TreasureSlot" + (i + 1), Obj("Slot" + (i + 1), go)).AddComponent<TreasureItemContainer>();
				slot.ItemText = Obj("TreasureSlot" + (i + 1) + "Text", slot.gameObject).AddComponent<Text>();
				chest.Slots[i] = slot;
			}
			chest.BuyButton = ChestButton("TreasureBuyButton", go, chest.Buy);
			chest.ClaimButton = ChestButton("TreasureClaimButton", go, chest.ClaimAll);
			chest.ClaimButton.SetActive(false);
			chest.CloseButton = ChestButton("TreasureCloseButton", go, chest.Close);
			go.SetActive(false);
			return chest;
		}

		static GameObject ChestButton(string name, GameObject parent, Action tap)
		{
			GameObject button = Obj(name, parent);
			button.AddComponent<Button>();
			button.AddComponent<Animator>();
			Wire(button, tap);
			return button;
		}
	}

	/// <summary>An animator's default clip, played each time its object is shown (its events then follow).</summary>
	public class PlayOnEnable : MonoBehaviour
	{
		public string State;

		void OnEnable()
		{
			GetComponent<Animator>().Play(State);
		}
	}
}

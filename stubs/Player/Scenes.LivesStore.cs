// Lives and the coin store in the scenes: on the world map the life panel (lives and the time to the next one) and
// the coins panel with its buy-coins button; in both scenes the out-of-lives popup's buttons, texts and coins panel.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static partial void LivesStore(string scene)
		{
			if (scene == "Match3Scene")
			{
				OutOfLives(GameObject.Find("UIIngame").GetComponent<UIIngame>().OutOfLivesUI);
			}
			if (scene != "WorldScene")
			{
				return;
			}
			var mapUI = GameObject.Find("WorldMapUI").GetComponent<WorldMapUI>();
			var lifePanel = mapUI.LifePanelButton.AddComponent<LifePanel>();
			lifePanel.NumberOfLives = Obj("Lives", mapUI.LifePanelButton).AddComponent<Text>();
			lifePanel.LifeCounter = Obj("NextLife", mapUI.LifePanelButton).AddComponent<Text>();
			Wire(mapUI.LifePanelButton, mapUI.ShowLifePopup);
			mapUI.CoinsPanel = Coins(mapUI.gameObject, mapUI.ShowCoinsPopup);
			OutOfLives(mapUI.OutOfLivesUI);
		}

		/// <summary>A coins panel: the player's coins and its button (that opens the store, where the scene wires it).</summary>
		internal static GameObject Coins(GameObject parent, Action tap)
		{
			GameObject panel = Obj("CoinsPanel", parent);
			panel.AddComponent<CoinsPanel>().Amount = Obj("Coins", panel).AddComponent<Text>();
			var button = Obj("CoinsButton", panel).AddComponent<Button>();
			if (tap != null)
			{
				Wire(button.gameObject, tap);
			}
			return panel;
		}

		static void OutOfLives(OutOfLivesUI outOfLives)
		{
			GameObject popup = outOfLives.gameObject;
			popup.AddComponent<Animator>().Events = new[] { "menu_out:OnAnimationRemove" };
			outOfLives.PriceText = Obj("RefillPrice", popup).AddComponent<Text>();
			outOfLives.LifeCounter = Obj("NextLifeIn", popup).AddComponent<Text>();
			outOfLives.AskFriendsButton = Obj("AskFriendsButton", popup);
			outOfLives.ConnectToFacebookButton = Obj("ConnectToFacebookButton", popup);
			Wire(outOfLives.AskFriendsButton, outOfLives.AskFriends);
			Wire(outOfLives.ConnectToFacebookButton, outOfLives.ConnectToFacebook);
			Wire(Obj("RefillButton", popup), outOfLives.Refill);
			Wire(Obj("OutOfLivesCloseButton", popup), outOfLives.Close);
			// In a level the popup shows the coins (the store's gems fly to them); on the map it hides them.
			outOfLives.CoinsPanel = Coins(popup, null);
		}
	}
}

// Lives and the coin store on the world map: the life panel (lives and the time to the next one), the coins panel
// with its buy-coins button, and the out-of-lives popup's buttons and texts.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static partial void LivesStore(string scene)
		{
			if (scene != "WorldScene")
			{
				return;
			}
			var mapUI = GameObject.Find("WorldMapUI").GetComponent<WorldMapUI>();
			GameObject ui = mapUI.gameObject;

			var lifePanel = mapUI.LifePanelButton.AddComponent<LifePanel>();
			lifePanel.NumberOfLives = Obj("Lives", mapUI.LifePanelButton).AddComponent<Text>();
			lifePanel.LifeCounter = Obj("NextLife", mapUI.LifePanelButton).AddComponent<Text>();
			var lifeButton = mapUI.LifePanelButton.GetComponent<Button>();
			Wire(mapUI.LifePanelButton, () => { if (lifeButton.interactable) mapUI.ShowLifePopup(); });

			mapUI.CoinsPanel = Obj("CoinsPanel", ui);
			mapUI.CoinsPanel.AddComponent<CoinsPanel>().Amount = Obj("Coins", mapUI.CoinsPanel).AddComponent<Text>();
			var coinsButton = Obj("CoinsButton", mapUI.CoinsPanel).AddComponent<Button>();
			Wire(coinsButton.gameObject, () => { if (coinsButton.interactable) mapUI.ShowCoinsPopup(); });

			OutOfLivesUI outOfLives = mapUI.OutOfLivesUI;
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
		}
	}
}

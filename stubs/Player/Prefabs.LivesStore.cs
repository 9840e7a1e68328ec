// The coin store's and lives' prefabs for the player stand-in: the first-time offer, the buy-coins popup and its coin
// pack, the gem trail that a granted or bought pack flies to the coins panel, and the ask-friends-for-a-life popup.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void LivesStore(Dictionary<string, Func<GameObject>> table)
		{
			table["popups/FirstTimeOfferCanvas"] = () =>
			{
				var offer = Popup<FirstTimeCoinsOfferUI>("FirstTimeOfferCanvas");
				Obj("Offer", offer.gameObject).AddComponent<Text>().text = "First purchase: double coins!";
				return offer.gameObject;
			};
			table["popups/BuyCoinsCanvas"] = () =>
			{
				var popup = Popup<BuyCoinsPopup>("BuyCoinsCanvas");
				popup.ProductContainer = Obj("ProductContainer", popup.gameObject);
				popup.CoinPackPrefab = CoinPack();
				popup.LoadingScreen = HiddenChild("LoadingScreen", popup.gameObject);
				popup.BonusText = HiddenChild("BonusText", popup.gameObject);
				return popup.gameObject;
			};
			table["effects/GemTrail"] = () => Obj("GemTrail");
			// The level's failed panels (Prefabs.Match3) show the coins that their store's gems fly to.
			Func<GameObject> retry = table["popups/GameFailedRetryCanvas"], ending = table["popups/GameFailedEndingCanvas"];
			table["popups/GameFailedRetryCanvas"] = () =>
			{
				GameObject go = retry();
				go.GetComponent<UIGameFailedPanel>().CoinsPanel = Scenes.Coins(go, null);
				return go;
			};
			table["popups/GameFailedEndingCanvas"] = () =>
			{
				GameObject go = ending();
				go.GetComponent<UIGameFailedEnding>().CoinsPanel = Scenes.Coins(go, null);
				return go;
			};
			table["popups/AskFriendsForLifeCanvas"] = () =>
			{
				var ask = Popup<AskFriendsForLifeUI>("AskFriendsForLifeCanvas");
				ask.FriendSelectorContainer = Obj("FriendSelectorContainer", ask.gameObject).transform;
				ask.FriendSelectorPrefab = AllFriendsSelector();
				return ask.gameObject;
			};
		}

		/// <summary>The list of friends to choose from, all chosen at first.</summary>
		static FriendSelectorUI AllFriendsSelector()
		{
			var selector = FriendSelector().GetComponent<FriendSelectorUI>();
			selector.ToggleAllGameObject.isOn = true;
			return selector;
		}

		/// <summary>One coin pack of the store: amount, price, its marks and where its gems fly from.</summary>
		static GameObject CoinPack()
		{
			var pack = Obj("CoinPack").AddComponent<CoinPackUI>();
			pack.BonusGems = HiddenChild("BonusGems", pack.gameObject);
			return pack.gameObject;
		}
	}
}

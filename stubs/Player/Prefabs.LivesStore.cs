// The coin store's prefabs for the player stand-in: the first-time offer, the buy-coins popup and its coin pack,
// and the gem trail that a granted or bought pack flies to the coins panel.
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

// The boosters' prefabs for the player stand-in: the booster button that fills each slot of the in-game boosters bar,
// the booster info popup (price and Buy), the new-booster-unlocked popup and the effects that boosters spawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void Boosters(Dictionary<string, Func<GameObject>> table)
		{
			table["BoostButton"] = BoostButton;
			table["popups/BoosterInfoCanvas"] = BoosterInfo;
			table["popups/NewBoosterUnlockedCanvas"] = () =>
			{
				var popup = Popup<BoosterUnlocked>("NewBoosterUnlockedCanvas");
				popup.DescriptionText = Obj("DescriptionText", popup.gameObject).AddComponent<Text>();
				return popup.gameObject;
			};
			foreach (string effect in new[] { "HammerBoosterParticles", "SwapBoosterHighlight", "ExtraMoveBoosterParticles" })
			{
				table["effects/" + effect] = () => Obj(effect);
			}
		}

		/// <summary>A booster's button: icon, amount, the checkmark of a chosen pre-game booster, and its (hidden) info part.</summary>
		static GameObject BoostButton()
		{
			var button = Obj("BoostButton").AddComponent<BoostButtonUI>();
			button.gameObject.AddComponent<Button>();
			button.BoosterIcon = Obj("BoosterIcon", button.gameObject).AddComponent<BoostIcon>();
			button.Amount = Obj("Amount", button.gameObject).AddComponent<Text>();
			button.Checkmark = Obj("Checkmark", button.gameObject);
			button.Checkmark.SetActive(false);
			var info = Obj("BoostInfo", button.gameObject);
			info.SetActive(false);
			button.BoostInfoUI = info.AddComponent<BoostInfoUI>();
			return button.gameObject;
		}

		/// <summary>The booster info popup: name, description, price in coins, the amount a purchase gives; Buy and Close.</summary>
		static GameObject BoosterInfo()
		{
			var info = Popup<BoostInfoUI>("BoosterInfoCanvas");
			GameObject go = info.gameObject;
			info.BoostName = Obj("BoostName", go).AddComponent<Text>();
			info.DescriptionText = Obj("DescriptionText", go).AddComponent<Text>();
			info.coinsInfo = Obj("CoinsInfo", go);
			info.Amount = Obj("Price", info.coinsInfo).AddComponent<Text>();
			info.numInfo = Obj("NumInfo", go);
			Obj("Number", info.numInfo).AddComponent<Text>();
			return go;
		}
	}
}

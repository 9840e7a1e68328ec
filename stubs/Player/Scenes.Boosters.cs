// The boosters' objects in the scene table: the four slots of the in-game boosters bar (UIBoosts), each tapped through
// the booster button it holds, the pre-game boosters' checkmarks, and the second world's first levels (13-15), where
// the pre-game boosters unlock.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static partial void Boosters(string scene)
		{
			// The pre-game boosters' checkmarks (level info popups of both scenes), shown only for a chosen booster.
			foreach (PreLevelUI pre in Object.FindObjectsOfType<PreLevelUI>())
			{
				foreach (PreLevelBoostContainer box in pre.Boosts)
				{
					box.boostButton.Checkmark = Obj("Checkmark", box.boostButton.gameObject);
					box.boostButton.Checkmark.SetActive(false);
				}
			}
			if (scene == "Match3Scene")
			{
				UIBoosts bar = GameObject.Find("UIIngame").GetComponent<UIIngame>().UIBoosts;
				for (int i = 1; i <= 4; i++)
				{
					var slot = Add<UIBooster>("Booster" + i, Obj("BoosterSlot" + i, bar.gameObject)); // in its own slot, as the tutorials move it
					slot.BoosterButtonPrefab = Resources.Load<GameObject>("BoostButton");
					bar.Boosters.Add(slot);
					Wire(slot.gameObject, () =>
					{
						if (slot.BoosterButton != null && slot.BoosterButton.GetComponent<Button>().interactable)
						{
							slot.BoosterButton.BtnClick();
						}
					});
				}
			}
		}

		/// <summary>The in-game boosters bar as the player sees it: each slot's booster and amount, locked or chosen.</summary>
		public static void DescribeBoosters(StringBuilder sb)
		{
			UIIngame ui = Application.loadedLevelName == "Match3Scene" ? UIIngame.Instance : null;
			if (ui == null || !ui.UIBoosts.gameObject.activeInHierarchy || ui.UIBoosts.Boosters.All(b => b.BoosterButton == null))
			{
				return;
			}
			sb.AppendLine("boosters: " + string.Join("  ", ui.UIBoosts.Boosters.Where(b => b.IngameBoost != IngameBoosts.None).Select(b => b.name + " " + b.IngameBoost + " "
				+ (b.IngameBoost.IsUnlocked() ? b.BoosterButton.Amount.text : "locked") + (b.isClicked ? "(on)" : ""))));
		}
	}
}

// What the world map shows, printed as text: each level button (number, stars, open/locked/current, mode), where the
// avatar and the candy king stand, and the level info popup's stars, objective icons and boosters.
using System.Linq;
using System.Text;
using UnityEngine;

namespace Player
{
	public static class WorldView
	{
		public static void DescribeWorld(StringBuilder sb)
		{
			var buttons = Object.FindObjectsOfType<LevelButton>().Where(b => b.Graphics != null).OrderBy(b => b.LevelNumber).ToList();
			foreach (LevelButton b in buttons)
			{
				LevelButtonGraphics g = b.Graphics;
				// Stars shown by the star objects, or lit by the clip the button's container last played.
				string clip = g.ContainerAnimator.CurrentState;
				int stars = System.Math.Max(new[] { g.star1, g.star2, g.star3 }.Count(s => s.activeSelf),
					clip == "LevelButton_ThreeStars" ? 3 : clip == "LevelButton_TwoStars" ? 2 : clip == "LevelButton_OneStar" ? 1 : 0);
				string state = g.ButtonRenderer.sharedMaterial.name.EndsWith("_Locked") ? "locked"
					: g.Container.transform.Cast<Transform>().Any(t => t.name.StartsWith("HighlightButton")) ? "current" : "open";
				World world = b.GetComponentInParent<World>();
				sb.AppendLine("level " + b.LevelNumber + "  stars " + stars + "  " + state + "  " + world.GetGameModeFromLevel(b.LevelNumber) + (b.IsBanditLevel ? "  bandits" : ""));
			}
			if (buttons.Count > 0)
			{
				Standing(sb, "avatar", Object.FindObjectOfType<WorldAvatar>(), buttons.Select(b => b.AvatarContainer));
				Standing(sb, "candy king", Object.FindObjectOfType<WorldCandyKingAvatar>(), buttons.Select(b => b.CandyKingContainer));
			}
			PreLevelUI pre = Object.FindObjectOfType<PreLevelUI>();
			if (pre != null)
			{
				int stars = new[] { pre.Star1, pre.Star2, pre.Star3 }.Count(s => s.Active.activeSelf);
				string icons = string.Join(" ", new[] { pre.CollectCandyIcons, pre.DefeatBossIcons, pre.BuildBridgeIcons, pre.DigDugIcons, pre.RemoveToffeeIcons }
					.Where(t => t.gameObject.activeSelf).Select(t => t.name));
				string boosts = string.Join(" ", pre.Boosts.Select(b => b.IngameBoost + (b.isClicked ? "(on)" : "")));
				sb.AppendLine("prelevel: stars " + stars + "/3  icons: " + (icons.Length > 0 ? icons : "-") + "  boosts: " + boosts);
			}
		}

		static void Standing(StringBuilder sb, string who, Component c, System.Collections.Generic.IEnumerable<GameObject> places)
		{
			if (c == null)
			{
				return;
			}
			GameObject at = places.OrderBy(p => (p.transform.position - c.transform.position).sqrMagnitude).First();
			sb.AppendLine(who + " at level " + at.GetComponentInParent<LevelButton>().LevelNumber);
		}
	}
}

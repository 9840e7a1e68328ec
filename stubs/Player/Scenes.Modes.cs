// The game modes' part of the Match3Scene: the mode panels' counters under names a player can read, and how the
// board shows each mode's tiles, objects and state (dig path, toffee layers, bandits, boss health).
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static partial void Modes(string scene)
		{
			if (scene != "Match3Scene")
			{
				return;
			}
			UIIngame ui = GameObject.Find("UIIngame").GetComponent<UIIngame>();
			ui.UILockPanel.NumLeftText = Add<Text>("LocksLeft", ui.UILockPanel.gameObject);
			ui.UIDigDugPanel.NumLeftText = Add<Text>("DigEndsLeft", ui.UIDigDugPanel.gameObject);
			ui.UIMinionPanel.NumLeftText = Add<Text>("MinionsLeft", ui.UIMinionPanel.gameObject);
			ui.UIBuildBridgePanel.NumLeftText = Add<Text>("BridgePartsLeft", ui.UIBuildBridgePanel.gameObject);
			ui.UIChocoPanel.NumLeftText = Add<Text>("ChocolateLeft", ui.UIChocoPanel.gameObject);
		}

		/// <summary>A mode tile's mark on the board: S/E start and end of the dig (e once dug to), d a dig tile not dug yet, ~ dug, X a blocker with
		/// its health, T a toffee with its layers, K a boss tile (k where the lantern looks); null for other tiles.</summary>
		public static string ModeMark(M3BaseTile tile)
		{
			switch (tile)
			{
			case DigDugTile dig: return dig.IsStartTile ? "S" : dig.IsEndTile ? (dig.IsConnected ? "e" : "E") : dig.IsConnected ? "~" : "d";
			case DigDugBlocker blocker: return "X" + blocker.HealthPoints;
			case ToffeeTile toffee: return "T" + toffee.HP;
			case BossTile boss: return "K";
			}
			return null;
		}

		/// <summary>The mode's state below the board: boss health, bandits left to catch.</summary>
		public static void ModeLines(StringBuilder sb, Match3Grid grid)
		{
			FOVBoss boss = Object.FindObjectOfType<FOVBoss>();
			if (boss != null)
			{
				sb.AppendLine("boss " + boss.Name + " health " + boss.CurrentHealth + "/" + boss.MaxHealth + "  colours " + string.Join(" ", boss.DangerousColors.Select(c => c.ToString().ToLower())));
			}
		}
	}
}

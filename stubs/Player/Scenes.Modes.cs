// The game modes' part of the Match3Scene: the mode panels' counters under names a player can read, and how the
// board shows each mode's tiles, objects and state (dig path, toffee layers, bandits, boss health).
using System.Collections.Generic;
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

		/// <summary>A mode tile's mark on the board: S/E start and end of the dig (e once dug to), d a dig tile not dug
		/// yet, ~ dug, X a blocker with its health, T a toffee with its layers, C chocolate, k a boss tile (K where a
		/// lantern stands), ( a teleport in, ) its way out, P a spawn point, b a bridge, u a bridge not built yet, s a
		/// bandit spawner; null for other tiles.</summary>
		public static string ModeMark(M3BaseTile tile)
		{
			switch (tile)
			{
			case DigDugTile dig: return dig.IsStartTile ? "S" : dig.IsEndTile ? (dig.IsConnected ? "e" : "E") : dig.IsConnected ? "~" : "d";
			case DigDugBlocker blocker: return "X" + blocker.HealthPoints;
			case ToffeeTile toffee: return "T" + toffee.HP;
			case BossTile boss: return boss.Boss != null ? "K" : "k";
			case ChocoTile choco: return "C";
			case TeleportIn teleport: return "(";
			case TeleportOut teleport: return ")";
			case SpawnPointTile spawn: return "P";
			case BridgeTile bridge: return "b";
			case UnfinishedBridgeTile unfinished: return "u";
			case BanditSpawner spawner: return "s";
			}
			return null;
		}

		/// <summary>The boss's state below the board: its health, the colours that hurt it, the cells its lanterns light; the king's last clip.</summary>
		public static void ModeLines(StringBuilder sb)
		{
			FOVBoss boss = Object.FindObjectOfType<FOVBoss>();
			if (boss != null)
			{
				sb.AppendLine("boss " + boss.Name + " health " + boss.CurrentHealth + "/" + boss.MaxHealth + "  colours " + string.Join(" ", boss.DangerousColors.Select(c => c.ToString().ToLower()))
					+ "  sees " + string.Join(" ", boss.FieldOfView.Concat((boss as DoubleFOVBoss)?.FieldOfViewB ?? new List<M3BaseTile>()).Select(t => t.gridX + "," + t.gridY)));
			}
			// The candy king on the avatar panel, whose clips carry the boss's turns: its last clip and its alert marks.
			CandyKing king = Object.FindObjectOfType<CandyKing>();
			if (king != null)
			{
				Animator anim = king.GetComponent<Animator>();
				sb.AppendLine("king " + (anim.LastTrigger ?? "Idle") + (anim.Parameters.TryGetValue("GameFailed", out object failed) && (bool)failed ? "  gloats" : "")
					+ (king.ConfusedParticle.activeSelf ? "  ?" : "") + (king.AlertedParticle.activeSelf ? "  !" : ""));
			}
		}
	}
}

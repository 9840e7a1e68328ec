// The match-3 board as the player sees and touches it: the grid printed a token a cell, and swipes fed to
// the game's own M3Input as pointer frames.
using System.Linq;
using System.Text;
using UnityEngine;

namespace Player
{
	public static class Board
	{
		/// <summary>The board of the loaded Match3Scene, once its level is loaded; else null.</summary>
		static Match3Grid Grid()
		{
			if (Application.loadedLevelName != "Match3Scene")
			{
				return null;
			}
			Match3Grid grid = Match3Grid.Instance;
			return grid != null && grid.isLoaded ? grid : null;
		}

		/// <summary>
		/// The grid, rows top to bottom, a token a cell: colour letter (R B Y G O P, W any, . none) then a mark for a
		/// special (- | horizontal/vertical blast, * exploding, + mini exploding, x / v X-blast / mini, @ colour bomb,
		/// $ candy bag, & ingredient box, ^ score) and for a tile other than the standard one (L locked, # no candy, else its initial);
		/// then score, stars, moves left and objectives.
		/// </summary>
		public static void Describe(StringBuilder sb)
		{
			Match3Grid grid = Grid();
			if (grid == null)
			{
				return;
			}
			sb.AppendLine("board " + grid.MaxX + "x" + grid.MaxY + " (" + grid.match3GridState + ")");
			for (int y = 0; y < grid.MaxY; y++)
			{
				sb.Append(' ');
				for (int x = 0; x < grid.MaxX; x++)
				{
					sb.Append(' ').Append(Token(grid.grid[x][y]).PadRight(3));
				}
				sb.AppendLine();
			}
			StarScore stars = grid.currentLevel.TargetScore;
			CandyBanditGame game = CandyBanditGame.Instance;
			sb.AppendLine("score " + game.CurrentScore + "  stars " + game.CurrentNumberOfStars + " (" + stars.First + "/" + stars.Second + "/" + stars.Third + ")"
				+ "  moves " + UIIngame.Instance.UIMoves.movesLeft.text);
			if (grid.cachedHint != null && GameObject.Find("HintEffectObject(Clone)") != null)
			{
				sb.AppendLine("hint " + string.Join(" ", grid.cachedHint.Select(t => t.gridX + "," + t.gridY)));
			}
			if (grid.currentGameMode is CollectCandyGameMode collect)
			{
				sb.AppendLine("collect " + string.Join(", ", collect.collectList.Select(c => (c.IsColor ? c.Color.ToString().ToLower() : c.SpecialObjectType.ToString()) + " " + c.ToCollect)));
			}
			Scenes.ModeLines(sb);
		}

		static string Token(M3BaseTile tile)
		{
			var sb = new StringBuilder();
			M3BaseObject o = tile.currentObject;
			if (o == null)
			{
				sb.Append('.');
			}
			else
			{
				sb.Append(o.color == M3Color.WILDCARD ? 'W' : o.color == M3Color.NONE ? '.' : o.color.ToString()[0]);
				if (o is LineBlast blast) sb.Append(blast.clearX ? '-' : '|');
				else if (o is Exploding) sb.Append('*');
				else if (o is MiniExploding) sb.Append('+');
				else if (o is XBlast) sb.Append('x');
				else if (o is MiniXBlast) sb.Append('v');
				else if (o is ColorBomb) sb.Append('@');
				else if (o is CandyBag) sb.Append('$');
				else if (o is IngredientBox) sb.Append('&');
				else if (o is IncreaseScore) sb.Append('^');
				else if (o is Bandit) sb.Append('m');
				else if (o is BridgePart) sb.Append('=');
			}
			if (Scenes.ModeMark(tile) is string mark) sb.Append(mark);
			else if (tile.IsLocked) sb.Append('L');
			else if (!tile.AllowsObjects()) sb.Append('#');
			else if (!(tile is BaseTile)) sb.Append(tile.GetType().Name[0]);
			return sb.ToString();
		}

		/// <summary>Drags the candy at x,y towards its neighbour (up/down/left/right) and runs frames until the board settles.</summary>
		public static void Swipe(int x, int y, string direction)
		{
			Match3Grid grid = Grid();
			if (grid == null)
			{
				System.Console.WriteLine("no board");
				return;
			}
			int dx = 0, dy = 0;
			switch (direction.ToLower())
			{
			case "left": dx = -1; break;
			case "right": dx = 1; break;
			case "up": dy = -1; break;
			case "down": dy = 1; break;
			default: System.Console.WriteLine("direction: up, down, left or right"); return;
			}
			Vector3 from = Camera.main.WorldToScreenPoint(grid.GetPositionFromGrid(x, y));
			Vector3 to = Camera.main.WorldToScreenPoint(grid.GetPositionFromGrid(x + dx, y + dy));
			Engine.PointerDown(from);
			Engine.Frame();
			for (int i = 1; i <= 4; i++)
			{
				Engine.PointerMove(Vector3.Lerp(from, to, i / 4f));
				Engine.Frame();
			}
			Engine.PointerUp();
			Engine.Frame();
			Settle(grid);
		}

		/// <summary>Frames until the board waits for the player again (a few frames in a row), the game pauses, or 30 s.</summary>
		static void Settle(Match3Grid grid)
		{
			int quiet = 0;
			for (int i = 0; i < 900 && quiet < 5 && grid != null; i++)
			{
				Engine.Frame();
				quiet = grid.UserInputAllowed() || grid.IsPaused() ? quiet + 1 : 0;
			}
		}
	}
}

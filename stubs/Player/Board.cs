// The match-3 board as the player sees and touches it: the grid printed a token a cell, and swipes fed to
// the game's own M3Input as pointer frames.
using System.Text;
using UnityEngine;

namespace Player
{
	public static class Board
	{
		public static void Describe(StringBuilder sb)
		{
		}

		public static void Swipe(int x, int y, string direction)
		{
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Account
{
	// Stars and scores of the player's levels, and the friends' high scores of a level (LevelStats implements it).
	public interface ILevelStats
	{
		int GetNumberOfStars(int levelNumber);
		int GetScore(int levelNumber);
		void GetHighScore(int levelNumber, Action<List<UserLevelScore>, GameObject> callback, GameObject caller);
		void UpdateLevel(int levelNumber, int numStars, int score);
	}
}

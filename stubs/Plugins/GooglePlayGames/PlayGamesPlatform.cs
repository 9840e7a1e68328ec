// Stand-in for Google Play Games (PlayGamesPlatform, PlayGamesClientConfiguration): activates, records and prints achievement increments.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled;
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		// Steps added per achievement id.
		public static readonly Dictionary<string, int> Increments = new Dictionary<string, int>();

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
		}

		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		/// <summary>
		/// Always reports true and keeps totals only in memory; the real call reports false when it
		/// fails, such as with no signed-in player.
		/// </summary>
		public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
		{
			Increments.TryGetValue(achievementId, out int total);
			Increments[achievementId] = total + steps;
			Debug.Log("Play Games: achievement " + achievementId + " +" + steps + " = " + Increments[achievementId]);
			if (callback != null)
				Engine.Post(() => callback(true));
		}
	}
}

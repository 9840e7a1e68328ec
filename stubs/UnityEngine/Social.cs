// Stand-in for Unity's Social API and GameCenter (the engine side of the Google Play/GameCenter sign-in): authenticates at once, records and prints achievement progress.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static bool CompletionBannerShown;
		/// <summary>
		/// Only stores the flag in a public field that Unity does not have, and no banner ever
		/// appears; in Unity this setting decides whether iOS shows its completion banner.
		/// </summary>
		public static void ShowDefaultAchievementCompletionBanner(bool value) { CompletionBannerShown = value; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser { get; set; } = new LocalPlayer();
		// Achievement id -> progress (0-100) reported so far.
		public static readonly Dictionary<string, double> Progress = new Dictionary<string, double>();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Progress[achievementID] = progress;
			Debug.Log("Social: achievement " + achievementID + " progress " + progress);
			if (callback != null) callback(localUser.authenticated);
		}

		/// <summary>
		/// Prints each achievement's reported progress to the log, where Unity would open the
		/// platform's achievements screen.
		/// </summary>
		public static void ShowAchievementsUI()
		{
			Debug.Log("Social: achievements UI (" + Progress.Count + " reported)");
			foreach (var p in Progress) Debug.Log("Social:   " + p.Key + " " + p.Value);
		}

		sealed class LocalPlayer : ILocalUser
		{
			public bool authenticated { get; private set; }
			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Debug.Log("Social: local user authenticated");
				if (callback != null) callback(true);
			}
		}
	}
}

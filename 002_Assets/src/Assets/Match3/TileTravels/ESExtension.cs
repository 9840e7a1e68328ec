using System.Collections.Generic;

namespace Assets.Match3.TileTravels
{
	// LevelService's saves through Easy Save: the friends' high scores by level (merged into what is saved), and the
	// Facebook id of the player they were loaded for.
	public static class ESExtension
	{
		private const string UserIdTag = "UserId";

		public static Dictionary<int, LevelHighscores> LoadLevelHighscores(string file, string tag)
		{
			string identifier = file + "?tag=" + tag;
			return ES2.Exists(identifier) ? ES2.Load<Dictionary<int, LevelHighscores>>(identifier) : null;
		}

		public static void SaveLevelHighscores(Dictionary<int, LevelHighscores> highscores, string file, string tag)
		{
			Dictionary<int, LevelHighscores> saved = LoadLevelHighscores(file, tag) ?? new Dictionary<int, LevelHighscores>();
			foreach (var level in highscores)
			{
				saved[level.Key] = level.Value;
			}
			ES2.Save(saved, file + "?tag=" + tag);
		}

		public static string LoadUserID(string file)
		{
			string identifier = file + "?tag=" + UserIdTag;
			return ES2.Exists(identifier) ? ES2.Load<string>(identifier) : null;
		}

		public static void SaveUserID(string file)
		{
			ES2.Save(AdventureFrameworkGrandWizard.Instance.user.FacebookId, file + "?tag=" + UserIdTag);
		}
	}
}

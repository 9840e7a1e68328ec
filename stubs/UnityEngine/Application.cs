// Stand-in for Unity's Application, SceneManager/Scene and AsyncOperation: level loads go through the Engine frame loop.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static readonly List<string> levels = new List<string>();

		public static string loadedLevelName { get; private set; } = "";
		public static int loadedLevel { get; private set; }
		public static bool isEditor => false;
		public static bool isWebPlayer => false;
		public static bool isPlaying { get; internal set; } = true;
		/// <summary>Settable here, so a test can play offline.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>The device's language, as Unity reads it: here the machine's user-interface language (English where none is set).</summary>
		public static SystemLanguage systemLanguage { get; set; } =
			Enum.TryParse(System.Globalization.CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage language) ? language : SystemLanguage.English;
		/// <summary>Settable here: the player gives the folder.</summary>
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-player");
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>Loads the scene at the end of the (next) frame.</summary>
		public static void LoadLevel(string name) => Engine.pendingScene = name;

		public static void LoadLevel(int index) => LoadLevel(index >= 0 && index < levels.Count ? levels[index] : "#" + index);

		/// <summary>The scene loads at the end of a frame in which allowSceneActivation is true; until then progress stays 0.9.</summary>
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation { scene = name };
			Engine.pendingOp = op;
			return op;
		}

		public static void Quit() => Engine.Quit();

		/// <summary>A call into the web page that hosts a web player: there is none here.</summary>
		public static void ExternalCall(string functionName, params object[] args)
		{
		}

		/// <summary>Scenes get indices in the order they are first loaded.</summary>
		internal static void SetLevel(string name)
		{
			if (!levels.Contains(name))
			{
				levels.Add(name);
			}
			loadedLevelName = name;
			loadedLevel = levels.IndexOf(name);
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

		public static Scene GetActiveScene() => new Scene { name = Application.loadedLevelName, buildIndex = Application.loadedLevel };
	}
}

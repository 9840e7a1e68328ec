// The start: stand-in for the Unity player. Starts the server stand-in, loads the first scene from the
// scene table and runs frames, fed by typed commands (wait, click, swipe, key, screen, quit).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = args.Length > 1 && args[0] == "--data" ? args[1] : Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(data);
			Application.persistentDataPath = data;
			Engine.Log += line => Console.WriteLine(line);
			Backend.Server.Log += line => Console.WriteLine("[server] " + line);
			// The server stand-in listens where the game's settings point it (this machine).
			using (var server = new Backend.Server(new Uri(AdventureSettings.Endpoint).Port, Path.Combine(data, "server.json")))
			{
				server.Start();
				Engine.SceneBuilder = Scenes.Build;
				Engine.PrefabBuilder = Prefabs.Build;
				Engine.LoadScene("loadScreen");
				Engine.Frame();
				string line;
				// Until quit, the end of the input, or the game's own Application.Quit.
				while (Application.isPlaying && (line = Console.ReadLine()) != null)
				{
					if (!Command(line.Trim()))
					{
						break;
					}
				}
				Engine.Quit();
			}
			return 0;
		}

		/// <summary>Runs one typed command; false on quit.</summary>
		public static bool Command(string line)
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#"))
			{
				return true;
			}
			Console.WriteLine("> " + line);
			try
			{
				switch (w[0])
				{
				case "quit":
					return false;
				case "wait":
					Engine.Run(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture));
					break;
				case "screen":
					Console.Write(View.Describe());
					break;
				case "key":
					Engine.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
					Engine.Frame();
					break;
				case "click":
					Click(w[1], w.Length > 2 ? w[2] : null, w.Length > 3 ? string.Join(" ", w.Skip(3)) : null);
					Engine.Frame();
					break;
				case "swipe":
					Board.Swipe(int.Parse(w[1]), int.Parse(w[2]), w[3]);
					break;
				default:
					Console.WriteLine("unknown command: " + w[0]);
					break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
			return true;
		}

		/// <summary>A tap on an on-screen object: its wired button, a toggle, or the public method a scene's button would call.</summary>
		static void Click(string name, string method, string arg)
		{
			GameObject go = View.FindActive(name);
			if (go == null)
			{
				Console.WriteLine("no such object on screen: " + name);
				return;
			}
			if (method != null)
			{
				if (!View.Call(go, method, arg))
				{
					Console.WriteLine("no method " + method + " on " + name);
				}
				return;
			}
			var toggle = go.GetComponent<UnityEngine.UI.Toggle>();
			if (toggle != null)
			{
				toggle.isOn = !toggle.isOn;
			}
			if (!Scenes.Tap(go) && toggle == null)
			{
				Console.WriteLine("nothing happens on " + name);
			}
		}
	}
}

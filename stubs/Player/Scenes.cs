// The scene table of the player stand-in: the root objects and game components each scene holds, with the
// references between them that the Unity scene files would have set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static readonly Dictionary<string, Action> table = new Dictionary<string, Action>();

		static Scenes()
		{
			table["loadScreen"] = LoadScreen;
			World(table);
			Match3(table);
			CraftingExtras(table);
		}

		static partial void World(Dictionary<string, Action> table);

		static partial void Match3(Dictionary<string, Action> table);

		// Each feature's own objects in a scene built above, in its own file (Scenes.FEATURE.cs), by the scene's name.
		static partial void Tutorials(string scene);
		static partial void Modes(string scene);
		static partial void Boosters(string scene);
		static partial void LivesStore(string scene);
		static partial void Facebook(string scene);
		static partial void CraftingExtras(string scene);
		static partial void CraftingExtras(Dictionary<string, Action> table);

		/// <summary>What a tap on a button does, as its scene wired it.</summary>
		static readonly Dictionary<GameObject, Action> taps = new Dictionary<GameObject, Action>();

		public static bool Build(string name)
		{
			Action build;
			if (!table.TryGetValue(name, out build))
			{
				return false;
			}
			build();
			Tutorials(name);
			Modes(name);
			Boosters(name);
			LivesStore(name);
			Facebook(name);
			CraftingExtras(name);
			return true;
		}

		public static bool Tap(GameObject go)
		{
			Action tap;
			var button = go.GetComponent<UnityEngine.UI.Button>();
			// Unity's Button also ignores a click while its object is inactive or disabled; this
			// tap checks only interactable, so a hidden wired object still takes it.
			if (taps.TryGetValue(go, out tap) && (button == null || button.interactable)) // a non-interactable button takes no tap, as in Unity
			{
				tap();
				return true;
			}
			return false;
		}

		public static void Wire(GameObject button, Action tap)
		{
			taps[button] = tap;
		}

		public static GameObject Obj(string name, GameObject parent = null)
		{
			var go = new GameObject(name);
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, false);
			}
			return go;
		}

		public static void Camera()
		{
			Obj("Main Camera").AddComponent<UnityEngine.Camera>().transform.position = new Vector3(0f, 0f, -10f);
		}

		static void LoadScreen()
		{
			Camera();
			var wizard = Obj("AdventureFrameworkGrandWizard");
			wizard.AddComponent<LifeManager>();
			wizard.AddComponent<AdventureFrameworkGrandWizard>();
			var canvas = Obj("LoadingCanvas");
			canvas.AddComponent<Canvas>();
			Obj("LoadingIcon", canvas).AddComponent<LoadingIcon>();
			Obj("InitMusic").AddComponent<InitMusic>();
			Obj("PSDKWrapper").AddComponent<PSDKWrapper>();
		}
	}
}

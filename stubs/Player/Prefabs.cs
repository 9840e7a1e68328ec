// The prefab table of the player stand-in: for each Resources path (and GameLibrary entry) that the game
// loads, the objects and game components the prefab holds, with its field values.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class Prefabs
	{
		static readonly Dictionary<string, Func<GameObject>> table = new Dictionary<string, Func<GameObject>>();

		static Prefabs()
		{
			Start(table);
			World(table);
			Match3(table);
			Tutorials(table);
			Modes(table);
			Boosters(table);
			LivesStore(table);
			Facebook(table);
			CraftingExtras(table);
		}

		static partial void World(Dictionary<string, Func<GameObject>> table);

		static partial void Match3(Dictionary<string, Func<GameObject>> table);

		// Each feature's own prefab entries, in its own file (Prefabs.FEATURE.cs).
		static partial void Tutorials(Dictionary<string, Func<GameObject>> table);
		static partial void Modes(Dictionary<string, Func<GameObject>> table);
		static partial void Boosters(Dictionary<string, Func<GameObject>> table);
		static partial void LivesStore(Dictionary<string, Func<GameObject>> table);
		static partial void Facebook(Dictionary<string, Func<GameObject>> table);
		static partial void CraftingExtras(Dictionary<string, Func<GameObject>> table);

		static void Start(Dictionary<string, Func<GameObject>> table)
		{
			table["MusicManager"] = () => Audio<CBMusicManager>("MusicManager", (m, source) => m.BaseSource = source);
			table["AmbientManager"] = () => Audio<CBAmbientManager>("AmbientManager", (m, source) => m.BaseSource = source);
			table["AudioManager"] = () => Audio<CBAudioManager>("AudioManager", (m, source) => { });
			table["AsyncLevelLoader"] = () =>
			{
				var loader = Obj("AsyncLevelLoader").AddComponent<AsyncLevelLoader>();
				loader.LoadIcon = Obj("LoadIcon", loader.gameObject);
				Obj("Spinner", loader.LoadIcon).AddComponent<Animator>();
				return loader.gameObject;
			};
			table["AsyncLoaderCanvas"] = () =>
			{
				var canvas = Obj("AsyncLoaderCanvas").AddComponent<LoadingCanvas>();
				canvas.gameObject.AddComponent<Canvas>();
				var screen = Obj("LoadingScreen", canvas.gameObject);
				screen.AddComponent<Animator>();
				screen.SetActive(false);
				canvas.DefaultLoadingScreen = new[] { screen };
				canvas.Match3SceneLoadingScreens = new List<GameObject> { screen };
				return canvas.gameObject;
			};
			table["popups/ConnectionInfoCanvas"] = () => Popup<ConnectionInfo>("ConnectionInfoCanvas").gameObject;
			table["UIClippingObject"] = () => Obj("UIClippingObject");
			table["UISwipeArrow"] = () => Obj("UISwipeArrow").AddComponent<UISwipeArrow>().gameObject;
		}

		static GameObject Obj(string name, GameObject parent = null)
		{
			return Scenes.Obj(name, parent);
		}

		/// <summary>A popup canvas holding its game component.</summary>
		public static T Popup<T>(string name) where T : Component
		{
			var go = Obj(name);
			go.AddComponent<Canvas>();
			T popup = go.AddComponent<T>();
			var menu = popup as UIBasePopupMenu;
			if (menu != null)
			{
				menu.Animator = go.AddComponent<Animator>();
				menu.Animator.Events = new[] { "menu_out:OnAnimationRemove" };
			}
			return popup;
		}

		static GameObject Audio<T>(string name, Action<T, AudioSource> setSource) where T : Component
		{
			var manager = Obj(name).AddComponent<T>();
			setSource(manager, Obj("Source", manager.gameObject).AddComponent<AudioSource>());
			return manager.gameObject;
		}

		public static GameObject Build(string path)
		{
			Func<GameObject> build;
			return table.TryGetValue(path, out build) ? build() : null;
		}
	}
}

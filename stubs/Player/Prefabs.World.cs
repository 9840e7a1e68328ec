// The world map's prefabs for the player stand-in: the level button graphics and their effects, the high score
// list of PreLevelUI (the GameLibrary entry "HighScoreUser") and the popups the map opens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void World(Dictionary<string, Func<GameObject>> table)
		{
			table["LevelButtonGraphics"] = LevelButtonGraphics;
			table["CurrentLevel"] = () => new GameObject("CurrentLevel");
			table["HighlightButton"] = () => new GameObject("HighlightButton");
			table["HighScoreUser"] = () => new GameObject("HighScoreUser", typeof(HighScoreUser));
			table["popups/ConnectToFacebook"] = () => new GameObject("ConnectToFacebook", typeof(ConnectToFacebook));
			table["popups/ConnectToFacebookCanvas"] = () => Popup<FacebookPromoPopup>("ConnectToFacebookCanvas").gameObject;
			table["popups/FirstGemSeed"] = () => Popup<UIGemSeed>("FirstGemSeed").gameObject;
		}

		/// <summary>A level button's look: the button mesh with its press relay, stars, bandit marks and number slots.</summary>
		static GameObject LevelButtonGraphics()
		{
			var go = new GameObject("LevelButtonGraphics");
			var graphics = go.AddComponent<LevelButtonGraphics>();
			var container = Scenes.Obj("Container", go);
			graphics.Container = container;
			graphics.ContainerAnimator = container.AddComponent<Animator>();
			graphics.star1 = HiddenChild("star1", container);
			graphics.star2 = HiddenChild("star2", container);
			graphics.star3 = HiddenChild("star3", container);
			graphics.BanditLocked = HiddenChild("BanditLocked", go);
			graphics.BanditUnlocked = HiddenChild("BanditUnlocked", go);
			var mesh = Scenes.Obj("ButtonMesh", go);
			graphics.ButtonRenderer = mesh.AddComponent<MeshRenderer>();
			graphics.ButtonAnimator = mesh.AddComponent<Animator>();
			mesh.AddComponent<LevelButtonGraphicsButtonRelay>().Graphics = graphics;
			mesh.AddComponent<LevelButtonVisibilityRelay>().Graphics = graphics;
			var kinds = (LEVEL_GRAPHICS[])Enum.GetValues(typeof(LEVEL_GRAPHICS));
			graphics.MeshContainers = Array.ConvertAll(kinds, k => new LevelButtonMeshContainer
			{
				GraphicsType = k,
				UnlockedMaterial = Resources.Load<Material>("LevelButton_" + k),
				LockedMaterial = Resources.Load<Material>("LevelButton_" + k + "_Locked"),
			});
			graphics.OddNumberSlots = new SpriteRenderer[3];
			graphics.EvenNumberSlots = new SpriteRenderer[2];
			for (int i = 0; i < 3; i++)
			{
				graphics.OddNumberSlots[i] = Scenes.Obj("Odd" + i, container).AddComponent<SpriteRenderer>();
				if (i < 2)
				{
					graphics.EvenNumberSlots[i] = Scenes.Obj("Even" + i, container).AddComponent<SpriteRenderer>();
				}
			}
			graphics.NumberSprites = new Sprite[10];
			for (int i = 0; i < 10; i++)
			{
				graphics.NumberSprites[i] = Resources.Load<Sprite>("numbers/" + i);
			}
			return go;
		}

		static GameObject HiddenChild(string name, GameObject parent)
		{
			var go = Scenes.Obj(name, parent);
			go.SetActive(false);
			return go;
		}
	}
}

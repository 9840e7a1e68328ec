// The world map scene (WorldScene) of the player stand-in: the map's canvas (WorldMapUI, PreLevelUI, the out-of-lives
// and daily bonus popups), the first world's level buttons, the avatar and the candy king, with their references.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void World(Dictionary<string, Action> table)
		{
			table["WorldScene"] = WorldScene;
		}

		static void WorldScene()
		{
			Camera();
			var container = Obj("WorldContainer").AddComponent<WorldContainer>();
			container.ScrollCamera = GameObject.Find("Main Camera");
			container.LevelButtonGraphicsPrefab = Resources.Load<GameObject>("LevelButtonGraphics");
			LevelButtons(container, 1, 1, 12);
			LevelButtons(container, 2, 13, 24);
			LevelButtons(container, 3, 25, 36);
			LevelButtons(container, 4, 37, 48);
			LevelButtons(container, 5, 49, 60);
			LevelButtons(container, 6, 61, 65);
			var avatar = Obj("WorldAvatar", container.gameObject).AddComponent<WorldAvatar>();
			avatar.MoveCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			avatar.Image = avatar.gameObject.AddComponent<FacebookFriendImage>();
			Obj("CandyKingAvatar", container.gameObject).AddComponent<WorldCandyKingAvatar>();

			var ui = Obj("WorldMapUI");
			ui.AddComponent<Canvas>();
			var mapUI = ui.AddComponent<WorldMapUI>();
			mapUI.LifePanelButton = Obj("LifePanelButton", ui);
			mapUI.LifePanelButton.AddComponent<UnityEngine.UI.Button>();
			mapUI.PreLevelUI = PreLevel(ui);
			mapUI.OutOfLivesUI = Obj("OutOfLivesUI", ui).AddComponent<OutOfLivesUI>();
			DailyBonusPopup(ui);
		}

		/// <summary>A world of the map with its level buttons, as its level infos list them.</summary>
		static void LevelButtons(WorldContainer container, int number, int first, int last)
		{
			var world = Obj("World_" + number, container.gameObject).AddComponent<World>();
			// The world stands where the map's camera looks when its middle level is the current one (the container shows the closest worlds).
			world.transform.localPosition = new Vector3(0f, 0f, (first + last) * 0.45f + 4.5f);
			world.Buttons = new List<LevelButton>();
			container.Worlds.Add(world);
			for (int level = first; level <= last; level++)
			{
				var button = Obj("LevelButton" + level, world.gameObject).AddComponent<LevelButton>();
				button.LevelNumber = level;
				button.transform.position = new Vector3(level % 2 == 0 ? 0.8f : -0.8f, 0f, level * 0.9f);
				world.Buttons.Add(button);
				Wire(button.gameObject, () => TapLevel(button));
			}
		}

		/// <summary>A tap on a level button: the press and release that its graphics' collider relays.</summary>
		static void TapLevel(LevelButton button)
		{
			var relay = button.GetComponentInChildren<LevelButtonGraphicsButtonRelay>();
			if (relay == null)
			{
				return;
			}
			Engine.PointerDown(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
			Engine.Frame();
			// Unity sends OnMouseDown and OnMouseUpAsButton only for a press and release over the
			// object's collider; here they go straight to the relay, wherever the pointer is.
			relay.SendMessage("OnMouseDown");
			Engine.PointerUp();
			relay.SendMessage("OnMouseUpAsButton");
		}

		/// <summary>The level info popup: stars, boosters, the high scores' place, the mode's icons, Play and close.</summary>
		public static PreLevelUI PreLevel(GameObject parent)
		{
			var pre = Obj("PreLevelUI", parent).AddComponent<PreLevelUI>();
			pre.gameObject.AddComponent<Animator>().Events = new[] { "pre_level_out:OnAnimationRemove" };
			pre.Star1 = Star(pre, 1);
			pre.Star2 = Star(pre, 2);
			pre.Star3 = Star(pre, 3);
			pre.CollectCandyIcons = Icons(pre, "CollectCandyIcons");
			pre.DefeatBossIcons = Icons(pre, "DefeatBossIcons");
			pre.BuildBridgeIcons = Icons(pre, "BuildBridgeIcons");
			pre.DigDugIcons = Icons(pre, "DigDugIcons");
			pre.RemoveToffeeIcons = Icons(pre, "RemoveToffeeIcons");
			pre.Boosts = new PreLevelBoostContainer[3];
			for (int i = 0; i < 3; i++)
			{
				var box = Obj("Boost" + (i + 1), pre.gameObject).AddComponent<PreLevelBoostContainer>();
				var button = Obj("BoostButton" + (i + 1), box.gameObject).AddComponent<BoostButtonUI>();
				button.gameObject.AddComponent<UnityEngine.UI.Button>();
				button.BoosterIcon = Obj("BoosterIcon", button.gameObject).AddComponent<BoostIcon>();
				var info = Obj("BoostInfo", button.gameObject);
				info.SetActive(false);
				button.BoostInfoUI = info.AddComponent<BoostInfoUI>();
				box.boostButton = button;
				pre.Boosts[i] = box;
				Wire(button.gameObject, button.BtnClick);
			}
			pre.PlayButton = Obj("PlayButton", pre.gameObject);
			Wire(pre.PlayButton, pre.Play);
			Wire(Obj("CloseButton", pre.gameObject), pre.Close);
			return pre;
		}

		static PreLevelStar Star(PreLevelUI pre, int n)
		{
			return Obj("Star" + n, pre.gameObject).AddComponent<PreLevelStar>();
		}

		/// <summary>A mode's objective icons, hidden until the popup shows that mode.</summary>
		static Transform Icons(PreLevelUI pre, string name)
		{
			GameObject icons = Obj(name, pre.gameObject);
			icons.SetActive(false);
			return icons.transform;
		}

		static void DailyBonusPopup(GameObject ui)
		{
			var bonus = Obj("DailyBonus", ui);
			bonus.AddComponent<Animator>().Events = new[] { "menu_out:OnAnimationRemove" };
			var daily = bonus.AddComponent<DailyBonus>();
			daily.MainPanel = Obj("MainPanel", bonus);
			daily.MainPanel.SetActive(false);
			daily.BG = Obj("BG", bonus);
			daily.BG.SetActive(false);
			var wheel = Obj("Wheel", daily.MainPanel);
			wheel.AddComponent<Animator>();
			daily.Wheel = wheel.transform;
			daily.PriceContainerBase = Obj("Price", wheel).AddComponent<SpinnerPriceContainer>();
			daily.SpinEndCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			daily.spinButtonText = Obj("SpinButton", daily.MainPanel).AddComponent<UnityEngine.UI.Text>();
			daily.SpinButtonObject = daily.spinButtonText.gameObject;
			daily.CloseButton = Obj("DailyBonusCloseButton", daily.MainPanel).AddComponent<UnityEngine.UI.Button>();
			Wire(daily.CloseButton.gameObject, daily.Close);
		}
	}
}

// The Match3Scene of the scene table: the board (Match3Grid with its containers, camera holder and game object), the
// in-game UI (UIIngame and its panels, the success panel), the pre-game panel, the object pool and SweetResources.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static partial void Match3(Dictionary<string, Action> table)
		{
			table["Match3Scene"] = Match3Scene;
		}

		static void Match3Scene()
		{
			Obj("SweetResources").AddComponent<SweetAssets.SweetResources.SweetResources>();
			Obj("InGameObjectPool").AddComponent<InGameObjectPool>().PooledObjects = new List<GameObject>();

			var grid = Obj("Match3Grid").AddComponent<Match3Grid>();
			grid.gameObject.AddComponent<M3Input>();
			grid.TileSize = 2f;
			grid.tilesContainer = Obj("Tiles", grid.gameObject);
			grid.objectContainer = Obj("Objects", grid.gameObject);
			grid.clippingPlane = Obj("ClippingPlane", grid.gameObject);
			grid.CameraHolder = Obj("CameraHolder", grid.gameObject);
			grid.CameraHolder.transform.position = new Vector3(0f, 0f, -10f);
			var camera = Obj("Main Camera", grid.CameraHolder);
			camera.AddComponent<UnityEngine.Camera>();
			camera.AddComponent<Animator>();
			camera.AddComponent<AudioListener>();
			grid.M3GameObject = Obj("M3GameObject", grid.gameObject);
			grid.M3GameObject.AddComponent<CandyBanditGame>();

			var uiCamera = Obj("UICamera").AddComponent<UnityEngine.Camera>();
			uiCamera.transform.position = new Vector3(0f, 0f, -10f);
			Ingame(uiCamera);
			PreGamePanel();
		}

		static T Add<T>(string name, GameObject parent) where T : Component
		{
			return Obj(name, parent).AddComponent<T>();
		}

		static void Ingame(UnityEngine.Camera uiCamera)
		{
			var ui = Obj("UIIngame").AddComponent<UIIngame>();
			GameObject root = ui.gameObject;
			root.AddComponent<Canvas>();
			ui.UICamera = uiCamera;
			ui.Canvas = Obj("Canvas", root);
			ui.Canvas.AddComponent<GraphicRaycaster>();
			ui.ScoreCanvas = Add<Canvas>("ScoreCanvas", root);
			ui.PauseButton = LabelButton("PauseButton", root);
			Wire(ui.PauseButton, ui.ShowPauseMenu);

			ui.UIMoves = Add<UIMoves>("MovesPanel", root);
			ui.UIScorePanel = ScorePanel(root);
			ui.UITargets = Targets(root);
			ui.UIBosses = Add<UIBosses>("BossPanel", root);
			ui.UILockPanel = Add<UILockPanel>("LockPanel", root);
			ui.UIChocoPanel = Add<UIChocoPanel>("ChocoPanel", root);
			ui.UIVillagerPanel = Add<UIVillagersPanel>("VillagerPanel", root);
			ui.UIBoosts = Add<UIBoosts>("Boosters", root);
			ui.UIGameInfoPanel = Add<UIGameInfoPanel>("GameInfoPanel", root);
			ui.UiTutorialPanel = Add<UITutorialPanel>("TutorialPanel", root);
			ui.UIBuildBridgePanel = Add<UIBuildBridgePanel>("BuildBridgePanel", root);
			ui.UIMinionPanel = Add<UIMinionPanel>("MinionPanel", root);
			ui.UICollectIngredientsPanel = ui.UICollectedIngredientsPanel = Add<UICollectIngredientsPanel>("CollectIngredientsPanel", root);
			ui.UIDigDugPanel = Add<UIDigDugPanel>("DigDugPanel", root);
			ui.AvatarPanel = Avatar(root);
			ui.LevelWonCanvas = SuccessPanel(root).gameObject;
			ui.RetryUI = PreLevel(root);
			ui.OutOfLivesUI = Add<OutOfLivesUI>("OutOfLivesUI", root);
			ui.OutOfLivesUI.gameObject.SetActive(false);
		}

		static UIScorePanel ScorePanel(GameObject root)
		{
			var panel = Add<UIScorePanel>("ScorePanel", root);
			panel.Star1 = Add<UIScorePanelStar>("Star1", panel.gameObject);
			panel.Star2 = Add<UIScorePanelStar>("Star2", panel.gameObject);
			panel.Star3 = Add<UIScorePanelStar>("Star3", panel.gameObject);
			return panel;
		}

		static UITargets Targets(GameObject root)
		{
			var targets = Add<UITargets>("TargetPanel", root);
			targets.TargetContainers = new List<Transform>();
			for (int i = 0; i < 4; i++)
			{
				targets.TargetContainers.Add(Obj("Container" + i, targets.gameObject).transform);
			}
			var target = Add<UITarget>("Target", targets.gameObject);
			var colours = new List<GameObject>();
			foreach (M3Color c in new[] { M3Color.RED, M3Color.BLUE, M3Color.YELLOW, M3Color.GREEN, M3Color.ORANGE, M3Color.PURPLE })
			{
				colours.Add(Obj(c.ToString().ToLower(), target.gameObject));
			}
			target.colors = colours.ToArray();
			targets.childTarget = target.gameObject;
			return targets;
		}

		static AvatarPanel Avatar(GameObject root)
		{
			var avatar = Add<AvatarPanel>("AvatarPanel", root);
			avatar.EllieAnimator = Add<Animator>("Ellie", avatar.gameObject);
			avatar.Ellie = avatar.EllieAnimator.transform;
			avatar.MarshallWayPoints = Add<MarshallWayPoints>("MarshallWayPoints", avatar.gameObject).gameObject;
			avatar.Marshall = Add<Marshall>("Marshall", avatar.gameObject).gameObject;
			avatar.Marshall.AddComponent<Animator>();
			avatar.Marshall.SetActive(false);
			return avatar;
		}

		/// <summary>The level-won panel: stars, score, objectives, and the Next / Retry / Close buttons.</summary>
		static UIGameSuccessPanel SuccessPanel(GameObject root)
		{
			var panel = Add<UIGameSuccessPanel>("LevelWonCanvas", root);
			GameObject go = panel.gameObject;
			go.AddComponent<Animator>();
			panel.Star1 = Add<UIScorePanelStar>("Star1", go);
			panel.Star2 = Add<UIScorePanelStar>("Star2", go);
			panel.Star3 = Add<UIScorePanelStar>("Star3", go);
			panel.OneObjective = Objectives("OneObjective", go, 1);
			panel.TwoObjectives = Objectives("TwoObjectives", go, 2);
			panel.ThreeObjectives = Objectives("ThreeObjectives", go, 3);
			panel.FourObjectives = Objectives("FourObjectives", go, 4);
			Add<Text>("Text", panel.InformationPanel = Obj("InformationPanel", go));
			// Each button, then the event at the end of the panel's "Close" animation.
			Wire(LabelButton("Next", go), () => { panel.NextLevel(); panel.OnAnimationRemove(); });
			Wire(LabelButton("Retry", go), () => { panel.Retry(); panel.OnAnimationRemove(); });
			Wire(LabelButton("Close", go), () => { panel.Close(); panel.OnAnimationRemove(); });
			go.SetActive(false);
			return panel;
		}

		/// <summary>A button with its label.</summary>
		static GameObject LabelButton(string label, GameObject parent)
		{
			GameObject button = Obj(label, parent);
			button.AddComponent<Button>();
			Add<Text>("Label", button).text = label;
			return button;
		}

		static GameObject Objectives(string name, GameObject parent, int count)
		{
			GameObject objectives = Obj(name, parent);
			for (int i = 0; i < count; i++)
			{
				GameObject objective = Obj("Objective" + i, objectives);
				Add<Image>("Image", objective);
				Add<Text>("Text", objective);
			}
			return objectives;
		}

		static void PreGamePanel()
		{
			var panel = Add<UIPreGamePanel>("PreGamePanel", null);
			panel.gameObject.AddComponent<Canvas>();
			foreach (string name in new[] { "Jelly", "Chocolate", "Target", "Lock", "Boss", "Villager", "BuildBridge", "Minion", "DigDug", "RemoveToffee", "TargetLevel1Special" })
			{
				typeof(UIPreGamePanel).GetField(name).SetValue(panel, Add<UIPreGameObjectivePanel>(name, panel.gameObject));
			}
		}
	}
}

// The match-3 part of the prefab table: GameLibrary (candies, special candies, score texts, colour-bomb rays,
// candy sprites, the high-score popup), the standard tile, and the in-game popups and effects the board loads.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Prefabs
	{
		static readonly M3Color[] colours = { M3Color.RED, M3Color.BLUE, M3Color.YELLOW, M3Color.GREEN, M3Color.ORANGE, M3Color.PURPLE };

		static partial void Match3(Dictionary<string, Func<GameObject>> table)
		{
			table["GameLibrary"] = Library;
			table["tiles/standard"] = () =>
			{
				var tile = Obj("standard").AddComponent<BaseTile>();
				tile.allowObjects = true;
				return tile.gameObject;
			};
			table["FeedbackManager"] = () => Obj("FeedbackManager").AddComponent<FeedbackManager>().gameObject;
			table["HintEffectObject"] = () => Obj("HintEffectObject").AddComponent<HintEffectObject>().gameObject;
			table["PauseCanvas"] = () => Popup<UIPauseMenu>("PauseCanvas").gameObject;
			table["ExitCanvas"] = () => Popup<UIExitMenu>("ExitCanvas").gameObject;
			table["RestartCanvas"] = () => Popup<UIExitMenu>("RestartCanvas").gameObject;
			table["popups/GameFailedRetryCanvas"] = () =>
			{
				var panel = Popup<UIGameFailedPanel>("GameFailedRetryCanvas");
				panel.ContinueButton = Obj("ContinueButton", panel.gameObject).AddComponent<Button>();
				return panel.gameObject;
			};
			table["popups/GameFailedEndingCanvas"] = FailedEnding;
			if (!table.ContainsKey("LoadingCanvas"))
			{
				table["LoadingCanvas"] = () => Obj("LoadingCanvas").AddComponent<Canvas>().gameObject;
			}
			table["effects/Collect"] = () => Obj("Collect").AddComponent<SpriteRenderer>().gameObject;
			foreach (string effect in new[] { "EndGameStar", "blastChargeCherry", "StarBurst", "ExtraMoveBoosterUseParticles" })
			{
				table["effects/" + effect] = () => Obj(effect);
			}
		}

		static GameObject Library()
		{
			var library = Obj("GameLibrary").AddComponent<GameLibrary>();
			var objects = new List<GameObject>();
			var sprites = new List<Sprite>();
			foreach (string name in new[] { "Star", "booster_locked", "tap", "5moves", "swap", "cross", "Rainbow", "cherrybomb", "2moves", "Friend_1", "Friend_2", "Friend_3", "Friend_4", "Friend_5", "ElliePortrait" })
			{
				sprites.Add(Resources.Load<Sprite>(name));
			}
			foreach (M3Color c in colours)
			{
				string name = c.ToString().ToLower();
				objects.Add(Candy<M3BaseObject>(name + "_candy", c));
				objects.Add(Obj("colorbomb" + c.ToString().Substring(0, 1) + name.Substring(1)));
				objects.Add(Obj("FloatingText" + c.ToString().Substring(0, 1) + name.Substring(1)).AddComponent<FloatingText>().gameObject);
				sprites.Add(Resources.Load<Sprite>("Candy_" + c.ToString().Substring(0, 1) + name.Substring(1)));
			}
			if (Resources.Load<GameObject>("HighScoreUser") is GameObject user)
			{
				objects.Add(user);
			}
			objects.Add(Obj("FloatingTextWhite").AddComponent<FloatingText>().gameObject);
			objects.Add(Candy<LineBlast>("HorizontalBlast", M3Color.NONE));
			objects.Add(Candy<LineBlast>("VerticalBlast", M3Color.NONE, b => b.clearX = false));
			objects.Add(Candy<Exploding>("Exploding", M3Color.NONE, e => e.ActivatedAnimation = e.GetComponent<M3AnimationTrigger>()));
			objects.Add(Candy<MiniExploding>("MiniExploding", M3Color.NONE, e => e.ActivatedAnimation = e.GetComponent<M3AnimationTrigger>()));
			objects.Add(Candy<XBlast>("XBlast", M3Color.NONE));
			objects.Add(Candy<MiniXBlast>("MiniXBlast", M3Color.NONE));
			objects.Add(Candy<IncreaseScore>("IncreaseScore", M3Color.NONE, o => o.allowClick = true));
			objects.Add(Candy<ColorBomb>("ColorBomb", M3Color.NONE));
			objects.Add(Candy<CandyBag>("CandyBag", M3Color.NONE, b => { b.deathObjects = new List<CandyBag.ParticleInfo>(); b.isSpawning = false; }));
			objects.Add(Candy<IngredientBox>("IngredientBox", M3Color.NONE, b => b.isSpawning = false));
			library.GameObjectArray = objects.ToArray();
			library.SpriteArray = sprites.ToArray();
			library.PopupArray = new[] { Obj("FriendsHighScoreCanvas").AddComponent<FriendsHighScore>().gameObject, Resources.Load<GameObject>("RateUsPanel") };
			return library.gameObject;
		}

		/// <summary>A candy on the board: its graphics, a spawn animation that the board waits for, its colour.</summary>
		static GameObject Candy<T>(string name, M3Color colour, Action<T> set = null) where T : M3BaseObject
		{
			var candy = Obj(name).AddComponent<T>();
			candy.color = colour;
			candy.allowHorizontalSwipe = candy.allowVerticalSwipe = candy.allowShuffle = true;
			candy.graphics = Obj("graphics", candy.gameObject);
			var sprite = candy.graphics.AddComponent<SpriteRenderer>();
			candy.GraphicsAnimator = candy.graphics.AddComponent<CandyAnimator>();
			var spawn = candy.gameObject.AddComponent<M3AnimationTrigger>();
			spawn.TriggerName = "Spawn";
			spawn.Animator = candy.graphics.AddComponent<Animator>();
			candy.spawnAnimation = spawn;
			if (candy is ColorSwitchableObject switchable)
			{
				switchable.SpriteRenderer = sprite;
				switchable.DifferentColors = new List<ColorInfo>();
				foreach (M3Color c in colours)
				{
					switchable.DifferentColors.Add(new ColorInfo { ObjectColor = c, Sprite = Resources.Load<Sprite>(name + "_" + c.ToString().ToLower()) });
				}
			}
			set?.Invoke(candy);
			return candy.gameObject;
		}

		static GameObject FailedEnding()
		{
			var panel = Popup<UIGameFailedEnding>("GameFailedEndingCanvas");
			GameObject go = panel.gameObject;
			panel.OneObjective = FailedObjective("OneObjective", go, 1);
			panel.TwoObjectives = FailedObjective("TwoObjectives", go, 2);
			panel.ThreeObjectives = FailedObjective("ThreeObjectives", go, 3);
			panel.FourObjectives = FailedObjective("FourObjectives", go, 4);
			panel.FiveObjectives = FailedObjective("FiveObjectives", go, 5);
			panel.BossWon = FailedObjective("BossWon", go, 3);
			return go;
		}

		static UIGameFailedObjective FailedObjective(string name, GameObject parent, int count)
		{
			var objective = Obj(name, parent).AddComponent<UIGameFailedObjective>();
			objective.Texts = new List<Text>();
			objective.Images = new List<Image>();
			objective.Checkmarks = new List<GameObject>();
			objective.XMarks = new List<GameObject>();
			for (int i = 0; i < count; i++)
			{
				GameObject item = Obj("Objective" + i, objective.gameObject);
				objective.Texts.Add(Obj("Text", item).AddComponent<Text>());
				objective.Images.Add(Obj("Image", item).AddComponent<Image>());
				objective.Checkmarks.Add(Obj("Checkmark", item));
				objective.XMarks.Add(Obj("XMark", item));
			}
			return objective;
		}
	}
}

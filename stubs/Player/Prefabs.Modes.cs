// The game modes' part of the prefab table: the tiles of each mode (lock, dig, blocker, toffee, chocolate, boss, bridge,
// teleports, spawn points, bandit spawners), the bosses, the candy king of the avatar panel, and the mode objects the GameLibrary hands
// out (bandits, bridge parts).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class Prefabs
	{
		static partial void Modes(Dictionary<string, Func<GameObject>> table)
		{
			table["tiles/lock"] = () => Tile<LockTile>("lock", true, t => t.DamageAnimation = Trigger(t.gameObject));
			table["tiles/DigDug"] = () => Dig("DigDug", false, false);
			table["tiles/DigDugStart"] = () => Dig("DigDugStart", true, false);
			table["tiles/DigDugEnd"] = () => Dig("DigDugEnd", false, true);
			table["tiles/DigDugBlocker"] = () => Tile<DigDugBlocker>("DigDugBlocker", true, t =>
			{
				t.HealthPoints = DigDugBlocker.JELLY_MAX_HEALTH;
				t.DamageAnimation = Trigger(t.gameObject);
				t.SpritesInHPOrder = Sprites("DigDugBlocker_", DigDugBlocker.JELLY_MAX_HEALTH);
			});
			table["tiles/toffee"] = () => Tile<ToffeeTile>("toffee", false, t =>
			{
				t.HP = 2;
				t.DamageAnimation = Trigger(t.gameObject);
				t.Animator = t.DamageAnimation.Animator;
				t.SpritesInHPOrder = Sprites("Toffee_0", 4);
			});
			table["tiles/boss"] = () => Tile<BossTile>("boss", false, t => t.DirectionDetermination = BossTile.LookDirectionDetermination.BestFit);
			table["tiles/bridge"] = () => Tile<BridgeTile>("bridge", true);
			table["tiles/unfinishedbridge"] = () => Tile<UnfinishedBridgeTile>("unfinishedbridge", false);
			table["tiles/chocolate"] = () => Tile<ChocoTile>("chocolate", false, t => { t.DamageAnimation = Trigger(t.gameObject); Obj("Blob", t.gameObject); });
			table["tiles/teleportIn"] = () => Tile<TeleportIn>("teleportIn", false);
			table["tiles/teleportOut"] = () => Tile<TeleportOut>("teleportOut", true);
			table["tiles/spawnpoint"] = () => Tile<SpawnPointTile>("spawnpoint", false);
			table["tiles/banditspawner"] = () => Tile<BanditSpawner>("banditspawner", true);
			table["objects/bosses/TutorialBoss"] = () => Boss<TutorialBoss>("TutorialBoss").gameObject;
			table["objects/bosses/FOVBoss"] = () => Boss<FOVBoss>("FOVBoss").gameObject;
			table["objects/bosses/DoubleFOVBoss"] = () =>
			{
				// The second guard: its own lantern, containers, marks and animator, as the first one's.
				var boss = Boss<DoubleFOVBoss>("DoubleFOVBoss");
				GameObject b = Obj("GuardB", boss.gameObject);
				boss.AnimatorB = b.AddComponent<Animator>();
				boss.BaseTransformB = b.transform;
				boss.LightHolderB = Obj("LightHolderB", b).transform;
				boss.LightB = Obj("LightB", boss.LightHolderB.gameObject).transform;
				Obj("Beam", boss.LightB.gameObject);
				boss.BubbleContainerB = Obj("BubbleContainerB", b).transform;
				boss.ObjectContainerB = Obj("ObjectContainerB", b).transform;
				boss.NextPositionMarkAb = Obj("NextPositionMarkAb", b);
				boss.NextPositionMarkBb = Obj("NextPositionMarkBb", b);
				boss.NextPositionMarkAb.SetActive(false);
				boss.NextPositionMarkBb.SetActive(false);
				boss.FieldOfViewB = new List<M3BaseTile>();
				return boss.gameObject;
			};
			table["characters/CandyKing"] = () =>
			{
				// The king's clips tell the boss when its attack and its lantern move happen.
				var king = Obj("CandyKing").AddComponent<CandyKing>();
				king.anim = king.gameObject.AddComponent<Animator>();
				king.anim.Events = new[] { "Attack:DoAttack", "MoveLantern:MoveLantern" };
				return king.gameObject;
			};
			table["effects/BossDamageObj"] = () => Obj("BossDamageObj").AddComponent<SpriteRenderer>().gameObject;
			Func<GameObject> library = table["GameLibrary"];
			table["GameLibrary"] = () =>
			{
				GameObject go = library();
				var lib = go.GetComponent<GameLibrary>();
				var objects = new List<GameObject>(lib.GameObjectArray);
				objects.Add(Candy<Bandit>("Bandit", M3Color.RED));
				objects.Add(Candy<BridgePart>("BridgePart", M3Color.NONE, p => p.allowShuffle = p.isSpawning = false));
				lib.GameObjectArray = objects.ToArray();
				var sprites = new List<Sprite>(lib.SpriteArray);
				foreach (string name in new[] { "Lock", "Minion", "DigDug_Pipe_07", "Toffee_02", "Rainbowbridge_Part", "Chocolate" })
				{
					sprites.Add(Resources.Load<Sprite>(name));
				}
				lib.SpriteArray = sprites.ToArray();
				return go;
			};
		}

		/// <summary>A tile of a mode: its component, whether it holds a candy, and its own field values.</summary>
		static GameObject Tile<T>(string name, bool allowObjects, Action<T> set = null) where T : M3BaseTile
		{
			var tile = Obj(name).AddComponent<T>();
			tile.allowObjects = allowObjects;
			set?.Invoke(tile);
			return tile.gameObject;
		}

		static GameObject Dig(string name, bool start, bool end)
		{
			return Tile<DigDugTile>(name, true, t =>
			{
				t.IsStartTile = t.IsConnected = start;
				t.IsEndTile = end;
			});
		}

		/// <summary>A damage or destroy animation that the tile waits on, on an animator of its own.</summary>
		static M3AnimationTrigger Trigger(GameObject go)
		{
			var trigger = go.AddComponent<M3AnimationTrigger>();
			trigger.Animator = Obj("graphics", go).AddComponent<Animator>();
			return trigger;
		}

		static Sprite[] Sprites(string prefix, int count)
		{
			var sprites = new Sprite[count];
			for (int i = 0; i < count; i++)
			{
				sprites[i] = Resources.Load<Sprite>(prefix + (i + 1));
			}
			return sprites;
		}

		/// <summary>A lantern boss: its light, containers, marks of its next place, and the animator it triggers.</summary>
		static T Boss<T>(string name) where T : FOVBoss
		{
			var boss = Obj(name).AddComponent<T>();
			boss.Animator = boss.gameObject.AddComponent<Animator>();
			// The lantern's "switch" clip moves the boss to its next place.
			boss.Animator.Events = new[] { "switch:DoTeleport" };
			boss.gameObject.AddComponent<FovBossAnimationRelay>();
			boss.LightHolder = Obj("LightHolder", boss.gameObject).transform;
			boss.Light = Obj("Light", boss.LightHolder.gameObject).transform;
			Obj("Beam", boss.Light.gameObject);
			boss.BubbleContainer = Obj("BubbleContainer", boss.gameObject).transform;
			boss.ObjectContainer = Obj("ObjectContainer", boss.gameObject).transform;
			boss.NextPositionMarkA = Obj("NextPositionMarkA", boss.gameObject);
			boss.NextPositionMarkB = Obj("NextPositionMarkB", boss.gameObject);
			boss.NextPositionMarkA.SetActive(false);
			boss.NextPositionMarkB.SetActive(false);
			return boss;
		}
	}
}

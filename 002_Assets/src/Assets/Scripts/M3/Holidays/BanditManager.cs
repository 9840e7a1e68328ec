/*
 * Runs bandits for a level. It counts the bandits on the board, spawns new ones at random ready
 * spawners after enough idle turns while under a cap, and reports a failed game once a bandit
 * escapes. Awake hooks round and move events, registers the fail reason and reads limits from
 * banditSettings. Continue clears the failure and replaces each bandit with an object of its
 * colour.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

internal class BanditManager : MonoBehaviour, IFailedGameReason
{
	private int maxActive;

	private int idleTurns;

	private int currentlyActiveBandits;

	private int idleTurnsLeft;

	private bool autoSpawn;

	private bool banditEscaped;

	private static BanditManager instance;

	public static BanditManager Instance
	{
		get
		{
			// The Unity bool test also treats a destroyed instance as missing. AddComponent runs
			// Awake at once, so the grid and game singletons must already exist.
			if (!instance)
			{
				instance = new GameObject("BanditManager").AddComponent<BanditManager>();
			}
			return instance;
		}
	}

	public FailGameReason Reason => FailGameReason.BanditEscaped;

	public void Awake()
	{
		Match3Grid.Instance.RoundComplete += OnNewMove;
		Match3Grid.Instance.MoveComplete += OnMoveComplete;
		CandyBanditGame.Instance.AddFailedGameReason(this);
		JToken jToken = Match3Grid.Instance.currentLevel.root["banditSettings"];
		// Without banditSettings, nothing auto-spawns and the bandit count stays 0.
		if (jToken == null)
		{
			return;
		}
		autoSpawn = jToken["autoSpawn"].Value<bool>();
		if (autoSpawn)
		{
			maxActive = jToken["maxActiveCount"].Value<int>();
			idleTurns = jToken["numberOfIdleTurns"].Value<int>();
		}
		idleTurnsLeft = idleTurns;
		LookForBanditsOnBoard();
	}

	private void LookForBanditsOnBoard()
	{
		currentlyActiveBandits = Match3Grid.Instance.objectContainer.GetComponentsInChildren<Bandit>().Count();
	}

	private void OnNewMove()
	{
		idleTurnsLeft--;
	}

	public void BanditDestroyed()
	{
		// Freeing a slot under a full cap restarts the countdown; for example, with maxActive 2,
		// idleTurns 3 and two bandits active, idleTurnsLeft is set back to 3.
		if (currentlyActiveBandits == maxActive)
		{
			idleTurnsLeft = idleTurns;
		}
		currentlyActiveBandits--;
	}

	private void OnMoveComplete()
	{
		if (autoSpawn && idleTurnsLeft <= 0 && currentlyActiveBandits < maxActive)
		{
			idleTurnsLeft = idleTurns;
			SpawnBandit();
		}
	}

	public void SpawnBandit()
	{
		List<BanditSpawner> list = Object.FindObjectsOfType<BanditSpawner>().Where((BanditSpawner bs) => bs.CanSpawn).ToList();
		if (list.Count == 0)
		{
			return;
		}
		currentlyActiveBandits++;
		int index = Random.Range(0, list.Count);
		BanditSpawner banditSpawner = list[index];
		banditSpawner.SpawnBandit(CandyBanditGame.Instance.GetGenerator());
	}

	public void BanditEscaped()
	{
		banditEscaped = true;
	}

	public bool HasFailed()
	{
		return banditEscaped;
	}

	public void Continue()
	{
		banditEscaped = false;
		ResetBandits();
	}

	private void ResetBandits()
	{
		Bandit[] componentsInChildren = Match3Grid.Instance.objectContainer.GetComponentsInChildren<Bandit>();
		foreach (Bandit bandit in componentsInChildren)
		{
			M3BaseTile currentTile = bandit.currentTile;
			currentTile.scheduledToSpawn = Match3Grid.Instance.currentGame.GetGenerator().GetObject(bandit.color);
			bandit.Destruct(M3Color.NONE, -0.5f);
		}
		Match3Grid.Instance.HasDoneMatchCheck = false;
	}
}

/*
 * Base class for bosses that lose health when objects of their dangerous colors are destroyed and
 * that now and then place something on the grid. Init must run first: it fills health, starts the
 * countdown and subscribes to the grid events, but no handler acts until GameStarted is called.
 * After spawnInterval rounds the boss enters Casting, and the next completed move runs the
 * subclass's SpawnOnGrid and restarts the countdown. A match of more than three tiles during
 * Casting stuns the boss, resets the countdown and cancels the cast.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public abstract class SpawnBoss : MonoBehaviour {
	public M3AnimationTrigger AnimationTriggers;
	private int turnsLeft;
	private BossState state;
	private bool isStarted;
	private enum BossState { Normal, Casting };
	public List<M3Color> DangerousColors { get; set; }
	public int MaxHealth { get; set; }
	public int CurrentHealth { get; private set; }
	public string Name { get; set; }
	protected int spawnInterval = 3;

	protected abstract void SpawnOnGrid();

	public void Init() {
		CurrentHealth = MaxHealth;
		turnsLeft = spawnInterval;
		Match3Grid.Instance.RoundComplete += OnRoundComplete;
		Match3Grid.Instance.MoveComplete += OnMoveComplete;
		Match3Grid.Instance.ObjectDestroyed += OnObjectDestroyed;
		Match3Grid.Instance.GotMatch += OnGotMatch;
	}

	public void OnObjectDestroyed(M3BaseObject o, float scoreModifier) {
		if(o == null) { return; }
		if(!isStarted) { return; }
		if(CurrentHealth <= 0) { return; }
		if(DangerousColors.Contains(o.color)) {
			CurrentHealth--;
			CBAudioManager.Instance.PlaySound("ingame_boss-hit", 0f, 0.5f);
			AnimationTriggers.TriggerName = "damaged";
			AnimationTriggers.StartAnimation(gameObject, null, null);
		}
		if(CurrentHealth < 0) { CurrentHealth = 0; }

		UIIngame.Instance.UIBosses.SetHealth(CurrentHealth, MaxHealth);
	}
	
	/// <summary>
	/// A cast starts only when the countdown lands exactly on zero. With spawnInterval 3, that is
	/// the third round after Init or after the last reset.
	/// </summary>
	public void OnRoundComplete() {
		if(!isStarted) { return; }
		turnsLeft--;
	    if(turnsLeft != 0) { return; }
		state = BossState.Casting;
		AnimationTriggers.TriggerName = "powerup";
		AnimationTriggers.StartAnimation(gameObject, null,null);
	}

	public void OnMoveComplete() {
		if(!isStarted) { return; }
		if(state == BossState.Casting && turnsLeft == 0) {
			state = BossState.Normal;
			AnimationTriggers.TriggerName = "casting";
			SpawnOnGrid();
			AnimationTriggers.StartAnimation(gameObject, null,null);
			turnsLeft = spawnInterval;
		}
	}

	public void OnGotMatch(DragDirection lastDirection, List<M3BaseTile> matches) {
		if(!isStarted) { return; }
		if(matches.Count > 3 && state == BossState.Casting) {
			AnimationTriggers.TriggerName = "stunned";
			AnimationTriggers.StartAnimation(gameObject, null,null);
			turnsLeft = spawnInterval;
			state = BossState.Normal;
		}
	}

	public void GameStarted() {
		isStarted = true;
	}
}

/*
 * Extends FOVBoss with a second two-tile lantern position, the "b" tiles, which has its own light,
 * field of view, marks and animator. SetNewPosition moves the base pair, makes the chosen next b
 * tiles current, rebuilds FieldOfViewB and picks the next position. Matches, player moves and tile
 * removals are checked against both fields of view. Stun, teleport and return affect both
 * animators and lights together. nextPositionSwitch drops by one per completed unstunned move, and
 * once it falls below 1 the lantern move coroutine starts.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class DoubleFOVBoss : FOVBoss
{
	public List<M3BaseTile> FieldOfViewB;

	public Transform LightB;
	public Transform LightHolderB;
	public Transform BubbleContainerB;
	public Transform ObjectContainerB;
	public Animator AnimatorB;

	public GameObject NextPositionMarkAb;
	public GameObject NextPositionMarkBb;
	protected BossTile NextTileAb;
	protected BossTile NextTileBb;
	protected BossTile CurrentTileAb = null;
	protected BossTile CurrentTileBb = null;
	/// <summary>
	/// Both directions start as Down; SetNewPosition copies the next direction into the current
	/// one.
	/// </summary>
	protected LookDirectionContainer NextLookDirectionB = new LookDirectionContainer() { Direction = LookDirection.Down };
	protected LookDirectionContainer CurrentLookDirectionB = new LookDirectionContainer() { Direction = LookDirection.Down };
	public Transform BaseTransformB;

	public override void SetNewPosition(bool findNewPosition = true)
	{
		// Passes false for findNewPosition; this override calls FindNextPosition itself after the
		// second pair has moved.
		base.SetNewPosition(false);
		if (CurrentTileAb)
		{
			CurrentTileAb.Boss = null;
		}
		if (CurrentTileBb)
		{
			CurrentTileBb.Boss = null;
		}

		nextPositionSwitch = PositionSwitchRate;

		// NextTileAb and NextTileBb must already have been chosen by an earlier FindNextPosition,
		// since the lines below dereference them.
		CurrentTileAb = NextTileAb;
		CurrentTileBb = NextTileBb;
		CurrentLookDirectionB.Direction = NextLookDirectionB.Direction;

		CurrentTileAb.Boss = this;
		CurrentTileBb.Boss = this;

		// BaseTransformB sits halfway between the two tiles (lerp factor 0.5), then is moved 2
		// units along negative z.
		BaseTransformB.position = Vector3.Lerp(Match3Grid.Instance.GetPositionFromTile(CurrentTileAb), Match3Grid.Instance.GetPositionFromTile(CurrentTileBb), 0.5f);
		BaseTransformB.position -= Vector3.forward * 2;

		NewFieldOfView(CurrentTileAb, CurrentTileBb, CurrentLookDirectionB.Direction, LightB, LightHolderB, BubbleContainerB, FieldOfViewB);
		FindNextPosition();
		RotateLanternAccordingToLookDirection(ObjectContainerB, CurrentLookDirectionB.Direction);

	}

	protected override void FindNextPosition()
	{

		// Seeds the base class's nextTileA and nextTileB with the second pair's current tiles
		// before the base search runs.
		if (CurrentTileAb != null && CurrentTileBb != null)
		{
			nextTileA = CurrentTileAb;
			nextTileB = CurrentTileBb;
		}

		base.FindNextPosition();

		// Each candidate is a tile array whose elements 0 and 1 form a pair.
		var vertical = GetAllPossibleVerticalTiles();
		var horisontal = GetAllPossibleHorizontalTiles();

		// make sure the other rotation of the same position isnt the current one
		{
			// When a list has more than one candidate, it drops those whose first tile matches any
			// of six positions: the base pair's next and current tiles and this pair's current
			// tiles. Example: of 3 vertical candidates, 2 starting on such tiles leave 1.
			if (currentTileA != null && CurrentTileAb != null)
			{
				if (vertical.Count > 1)
				{
					vertical = vertical.Where(t => !(t[0].gridX == nextTileA.gridX && t[0].gridY == nextTileA.gridY) &&
																  !(t[0].gridX == nextTileB.gridX && t[0].gridY == nextTileB.gridY) &&
																  !(t[0].gridX == currentTileA.gridX && t[0].gridY == currentTileA.gridY) &&
																  !(t[0].gridX == currentTileB.gridX && t[0].gridY == currentTileB.gridY) &&
																  !(t[0].gridX == CurrentTileAb.gridX && t[0].gridY == CurrentTileAb.gridY) &&
																  !(t[0].gridX == CurrentTileBb.gridX && t[0].gridY == CurrentTileBb.gridY)).ToList();
				}

				if (horisontal.Count > 1)
				{
					horisontal = horisontal.Where(t => !(t[0].gridX == nextTileA.gridX && t[0].gridY == nextTileA.gridY) &&
																	!(t[0].gridX == nextTileB.gridX && t[0].gridY == nextTileB.gridY) &&
																	!(t[0].gridX == currentTileA.gridX && t[0].gridY == currentTileA.gridY) &&
																	!(t[0].gridX == currentTileB.gridX && t[0].gridY == currentTileB.gridY) &&
																	!(t[0].gridX == CurrentTileAb.gridX && t[0].gridY == CurrentTileAb.gridY) &&
																	!(t[0].gridX == CurrentTileBb.gridX && t[0].gridY == CurrentTileBb.gridY)).ToList();
				}
				// If filtering empties both lists, both are rebuilt unfiltered.
				if (vertical.Count == 0 && horisontal.Count == 0)
				{
					vertical = GetAllPossibleVerticalTiles();
					horisontal = GetAllPossibleHorizontalTiles();
				}
			}
		}

		bool isHorisontal = false;
		M3BaseTile[] newTiles;
		// && binds tighter than ||, so vertical is chosen when it is preferred and non-empty, or
		// whenever there is no horizontal candidate.
		if (tryNextVertical && vertical.Count > 0 || horisontal.Count < 1)
		{
			newTiles = vertical[UnityEngine.Random.Range(0, vertical.Count)];
		}
		else
		{
			isHorisontal = true;
			newTiles = horisontal[UnityEngine.Random.Range(0, horisontal.Count)];
		}
		// The as cast yields null for a tile that is not a BossTile.
		NextTileAb = newTiles[0] as BossTile;
		NextTileBb = newTiles[1] as BossTile;

		DetermineNextLookDirection(isHorisontal, NextLookDirectionB, NextTileAb, NextTileBb);

	}

	protected override void OnMoveLanternAnimationComplete()
	{
		// The flag makes repeated completion events act only once per lantern move.
		if (!moveLanternAnimationRunning)
		{
			return;
		}

		moveLanternAnimationRunning = false;
		CBAudioManager.Instance.PlaySound("ingame_boss-teleport", 0.0f, 0.5f);
		Animator.SetTrigger("switch");
		AnimatorB.SetTrigger("switch");

		NextPositionMarkA.SetActive(false);
		NextPositionMarkB.SetActive(false);
		NextPositionMarkAb.SetActive(false);
		NextPositionMarkBb.SetActive(false);
	}

	protected override void OnObjectDestroyed(M3BaseObject o, float scoremodifier)
	{
		base.OnObjectDestroyed(o, scoremodifier);

	}

	public override void OnBossHit(M3Color c)
	{
		base.OnBossHit(c);
		// Hides light B only when health is at or below zero, the score has reached the first
		// target, and the base animator is not already playing "destroy".
		if ((CurrentHealth <= 0) && CandyBanditGame.Instance.CurrentScore >= Match3Grid.Instance.currentLevel.TargetScore.First &&
			Animator.GetCurrentAnimationClipState(0)[0].clip.name != "destroy")
		{
			StartCoroutine(Hide());
		}
	}

	protected IEnumerator Hide()
	{
		yield return new WaitForSeconds(0.5f);
		LightB.gameObject.SetActive(false);
		AnimatorB.SetTrigger("damage");
	}

	protected override void OnMoveComplete()
	{

		// Does nothing while the boss object is inactive; at zero health a queued spawn is dropped
		// and the method stops.
		if (!ObjectContainer.gameObject.activeSelf)
		{
			return;
		}

		if (CurrentHealth <= 0)
		{
			queueSpawn = false;
			return;
		}

		// A stun drops the queued spawn but still lets the rest of the move handling run.
		if (stunned)
		{
			queueSpawn = false;
		}

		if (queueSpawn)
		{
			var anim = UIIngame.Instance.AvatarPanel.Boss.GetComponent<Animator>();
			Match3Grid.Instance.GridActions++;
			// Random.Range with floats gives a value from 0 to 1, ends included, for the
			// animator's Randomizer parameter.
			anim.SetFloat("Randomizer", UnityEngine.Random.Range(0.0f, 1.0f));
			attackAnimationRunning = true;
			anim.SetTrigger("Attack");
			StartCoroutine(AttackAnimationFinishGuard());
		}

		candyKing.ToggleQuestion(false);

		if (!stunned)
		{
			// Example: with PositionSwitchRate 3, three unstunned moves bring it to 0 and start
			// the lantern move.
			nextPositionSwitch--;
		}

		// Updates the next-position marks for each pair.
		MoveCompleteActions(NextPositionMarkA, NextPositionMarkB, nextTileA, nextTileB);
		MoveCompleteActions(NextPositionMarkAb, NextPositionMarkBb, NextTileAb, NextTileBb);

		if (nextPositionSwitch < 1 && !stunned)
		{
			StartCoroutine(MoveLanternCoroutine());
		}
	}

	protected override void OnGotMatch(DragDirection lastDirection, List<M3BaseTile> matches)
	{
		if (!ObjectContainer.gameObject.activeSelf)
		{
			return;
		}

		foreach (var m in matches)
		{
			// A matched tile in either field of view triggers DoSuspectAction, which returns early
			// when alerted, stunned or out of health.
			if (FieldOfView.Contains(m) || FieldOfViewB.Contains(m))
			{
				DoSuspectAction(m);
			}
		}
	}

	public override void Stun(BossTile b)
	{
		if (CurrentHealth <= 0 || !ObjectContainer.gameObject.activeInHierarchy)
		{
			return;
		}

		if (stunned)
		{
			return;
		}

		// stunnedThisTurn is reset only in OnPlayerMove, so the stun sound plays at most once
		// between player moves.
		if (!stunnedThisTurn)
		{
			CBAudioManager.Instance.PlaySound("ingame_boss-stun", 0.0f, 0.5f);
		}
		candyKing.ToggleExclamation(false);
		candyKing.ToggleQuestion(false);

		stunned = true;
		stunnedThisTurn = true;
		var anim = candyKing.GetComponent<Animator>();
		Animator.SetTrigger("damage");
		AnimatorB.SetTrigger("damage");
		Light.gameObject.SetActive(false);
		LightB.gameObject.SetActive(false);
		anim.SetBool("Stunned", true);
		NextPositionMarkA.SetActive(false);
		NextPositionMarkB.SetActive(false);
		NextPositionMarkAb.SetActive(false);
		NextPositionMarkBb.SetActive(false);
		// Resets the move countdown; the KingStunned preference keeps a running count of stuns.
		nextPositionSwitch = PositionSwitchRate;
		UserPrefs.SetInt("KingStunned", UserPrefs.GetInt("KingStunned", 0) + 1);

		AchievementManager.UnlockBossStunnedAchivements(false);
	}

	protected override void OnPlayerMove(M3BaseTile a, M3BaseTile b, bool legalSwitch)
	{
		// Cleared on every move, before the stunned check.
		stunnedThisTurn = false;
		if (stunned)
		{
			return;
		}
		CheckIfSaw(FieldOfView, a, b, legalSwitch);
		CheckIfSaw(FieldOfViewB, a, b, legalSwitch);
	}

	protected override void OnTileDestroyed(M3BaseTile tileremoved)
	{
		base.OnTileDestroyed(tileremoved);
		// Rebuilds FieldOfViewB when one of its tiles is removed.
		if (FieldOfViewB.Contains(tileremoved))
		{
			NewFieldOfView(CurrentTileAb, CurrentTileBb, CurrentLookDirectionB.Direction, LightB, LightHolderB, BubbleContainerB, FieldOfViewB);
		}
	}

	protected override void DoSuspectAction(M3BaseTile a, M3BaseTile b = null)
	{
		if (candyKing.AlertedParticle.activeSelf || stunned || CurrentHealth <= 0)
		{
			return;
		}

		candyKing.ToggleQuestion(true);


		// Each animator is triggered only when its own field of view holds a or b;
		// List.Contains(null) is false unless the list holds null.
		if (FieldOfViewB.Contains(a) ||
			FieldOfViewB.Contains(b))
		{
			AnimatorB.SetTrigger("confused");
		}

		if (FieldOfView.Contains(a) ||
			FieldOfView.Contains(b))
		{
			Animator.SetTrigger("confused");
		}

		// The integer Random.Range excludes its upper bound, so the suffix is 1 to 7.
		CBAudioManager.Instance.PlaySound("ingame_boss-confused_" + UnityEngine.Random.Range(1, 8), 0.0f, 0.5f);
	}

	protected override IEnumerator ReturnLanternCoroutine()
	{
		// After 0.6 s, both animators return and both lights come back on.
		yield return new WaitForSeconds(0.6f);
		Animator.SetTrigger("return");
		AnimatorB.SetTrigger("return");
		Light.gameObject.SetActive(true);
		LightB.gameObject.SetActive(true);
	}
}

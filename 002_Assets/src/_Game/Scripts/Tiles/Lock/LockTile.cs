/*
 * A lock over a standard tile that it creates when placed, and which can never be moved. A hit
 * passes once to every non-null neighbour and then unlocks. A match unlocks directly. Unlocking
 * detaches the object, plays sound and animation, adds one to the saved CandiesUnlocked count and
 * hands the underlying tile back to the grid. After 0.5 s it updates the locks-left panel and
 * destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class LockTile : M3BaseTile
{

	public M3AnimationTrigger DamageAnimation;
	public SpriteRenderer Graphics;
	public GameObject[] Color;

	public bool IsDestroyed = false;
	private bool isHit = false;

	public override bool IsLocked
	{
		get
		{
			// Lock tiles can never be moved.
			return true;
		}
		// Writes are ignored, so the lock stays locked whatever callers set.
		set { /* noop */ }
	}

	public override void SetGridPosition(int x, int y)
	{
		if (UnderlyingTile == null)
		{
			UnderlyingTile = M3BaseTile.CreateStandard(x, y);
			PlaceUnderlying(UnderlyingTile, x, y);
		}
		else
		{
			//play lock sound
			CBAudioManager.Instance.PlaySound("ingame_candy-locked", transform.position);
		}
		base.SetGridPosition(x, y);
	}

	public override M3BaseObject OnHit(M3Color hitByColor, float scoreModifier = 1)
	{
		if (IsDestroyed)
		{
			return null;
		}
		// Set before neighbours are notified, so a repeated OnHit returns at once.
		IsDestroyed = true;
		var neighbours = Match3Grid.Instance.grid.GetNeighbours(this);
		foreach (var t in neighbours)
		{
			if (t != null)
			{
				t.OnNeighbourHit(hitByColor);
			}
		}
		Kill();
		return null;
	}

	public override M3BaseObject OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
	{
		Kill();
		return null;
	}

	void Kill()
	{
		//This is so we can always swap the lockedCandy
		currentObject.currentTile = null;

		IsDestroyed = true;

		DamageAnimation.TriggerName = "destroy";

		//Play unlock sound
		CBAudioManager.Instance.PlaySound("ingame_candy-unlocked", transform.position);

		//play particle anim
		DamageAnimation.StartAnimation(gameObject, null, null);

		//increment candies unlocked
		UserPrefs.SetInt("CandiesUnlocked", UserPrefs.GetInt("CandiesUnlocked", 0) + 1);
		AchievementManager.UnlockCandiesUnlockedAchivements(false);

		//disable selectability
		currentObject.gotMatched = false;

		// Called before the delayed destroy, so the grid takes over the underlying tile during the
		// 0.5 s animation.
		Match3Grid.Instance.TileRemoved(this, UnderlyingTile);

		StartCoroutine(DelayedDestoryCoroutine());
	}

	IEnumerator DelayedDestoryCoroutine()
	{
		yield return new WaitForSeconds(0.5f);
		OnDestroyFinished();
	}

	void OnDestroyFinished()
	{
		currentObject.isAnimating = false;
		IsDestroyed = true;
		UIIngame.Instance.UILockPanel.UpdateLocksLeft();
		gameObject.SetActive(false);
		GameObject.Destroy(gameObject);
	}

}

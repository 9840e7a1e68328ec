/*
 * A blocker that loses one HP per hit but takes at most one hit between GridSolved events.
 * Neighbour hits count as hits. A hit that leaves HP above 0 scores 100. The final hit scores 200,
 * returns the underlying tile to the grid and updates the toffee target. It then holds GridActions
 * for 1.25 s before destroying itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ToffeeTile : M3BaseTile
{
	public int HP;
	public Animator Animator;
	public M3AnimationTrigger DamageAnimation;
	bool isDestroyed = false;
	public Sprite[] SpritesInHPOrder;
	public SpriteRenderer SpriteRend;
	public GameObject HitParticle;

	bool wasHit;

	public override void SetGridPosition(int x, int y)
	{
		if (UnderlyingTile == null)
		{
			UnderlyingTile = CreateStandard(x, y);
			PlaceUnderlying(UnderlyingTile, x, y);
		}
		// Any object already on the underlying tile is destroyed, so the toffee starts over an
		// empty cell.
		if (UnderlyingTile.currentObject)
		{
			Destroy(UnderlyingTile.currentObject.gameObject);
		}

		SetHp();

		base.SetGridPosition(x, y);
	}

	void SetHp()
	{
		// Sprite index is HP - 1 clamped to 0..3. For example, HP 5 shows sprite 3 and HP 0 shows
		// sprite 0.
		SpriteRend.sprite = SpritesInHPOrder[Mathf.Clamp(HP - 1, 0, 3)];
	}

	void Start()
	{
		// Paired with the unsubscribe in OnDestroy.
		Match3Grid.Instance.GridSolved += OnGridSolved;
	}

	void OnGridSolved()
	{
		wasHit = false;
	}

	public override M3BaseObject OnHit(M3Color hitByColor, float scoreModifier = 1)
	{
		if (isDestroyed)
		{
			return null;
		}
		// Several hits in the same resolution count once. OnGridSolved clears this flag.
		if (wasHit)
		{
			return null;
		}
		wasHit = true;
		HP -= 1;
		HitParticle.SetActive(true);
		SetHp();
		if (HP < 1)
		{
			DamageAnimation.TriggerName = "ToffeeDestroy";
			DamageAnimation.StartAnimation(this.gameObject, null, null);
			Match3Grid.Instance.TileRemoved(this, UnderlyingTile); // Spawn in underlying.
			isDestroyed = true;
			UIIngame.Instance.UITargets.UpdateTarget(SpecialObjectType.Toffee);
			ScoreManager.Instance.AddScore(200, this.transform.position);

			StartCoroutine(DelayedDestroy());
		}
		else
		{
			ScoreManager.Instance.AddScore(100, this.transform.position);
			Animator.SetTrigger("ToffeeDamage");
		}

		//Play hit sound
		CBAudioManager.Instance.PlaySound("ingame_toffee-hit", transform.position);

		return null;
	}

	IEnumerator DelayedDestroy()
	{
		Match3Grid.Instance.GridActions++;
		yield return new WaitForSeconds(1.25f);
		OnDestroyFinished();
		Match3Grid.Instance.GridActions--;
	}

	public override void OnNeighbourHit(M3Color hitByColor)
	{
		OnHit(hitByColor);
	}

	void OnDestroyFinished()
	{
		GameObject.Destroy(this.gameObject);
	}

	void OnDestroy()
	{
		Match3Grid.Instance.GridSolved -= OnGridSolved;
	}

}

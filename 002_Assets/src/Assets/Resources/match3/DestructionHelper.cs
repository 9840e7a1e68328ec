/*
 * Destroys candies for special effects. BlastTiles starts a coroutine on Match3Grid that hits tile
 * groups one after another, ordered by GetFromOrigin from the source tile, with a 0.05 second
 * pause between groups; GridActions counts the blast as running. ExplodeSurroundingObjects pushes
 * nearby tiles through ImpactGravityManager, hits every occupied neighbour and awards one score
 * for all of them.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Provides helper methods for destroying candies
/// </summary>
public static partial class DestructionHelper
{
	/// <summary>
	/// Destroys the provided candies, grouped by their distance from the origin tile
	/// </summary>
	/// <param name="obj">source object</param>
	/// <param name="tiles">to blast tiles</param>
	/// <param name="ignoreObj">object to ignore in destruction</param>
	/// <param name="killObject">kill origin object</param>
	/// <param name="scorable">destroyed candies give score</param>
	/// <param name="checkShake">shake the camera</param>
	public static void BlastTiles(M3BaseObject obj, List<M3BaseTile> tiles, M3BaseObject ignoreObj = null, bool killObject = true, bool scorable = true, bool checkShake = false)
	{
		Match3Grid.Instance.StartCoroutine(BlastTilesCoroutine(obj, tiles.GetFromOrigin(obj.currentTile), ignoreObj, killObject, scorable, checkShake));
	}

	private static IEnumerator BlastTilesCoroutine(M3BaseObject obj, List<List<M3BaseTile>> tilesByDistance, M3BaseObject ignoreObject, bool killObject, bool scorable, bool checkShake)
	{
		// GridActions is raised for the whole coroutine and lowered only after the last group, so
		// the grid sees the blast as in progress while it waits between groups.
		Match3Grid.Instance.GridActions++;

		M3Color color = obj.color;
		// Example: a combo modifier of 0 gives 1 and a modifier of 3 gives 3; unscorable blasts
		// pass 0.
		float scoreModifier = scorable ? Math.Max(ScoreManager.Instance.CurrentComboModifier, 1) : 0f;

		if (checkShake)
		{
			Camera.main.GetComponent<Animator>().SetTrigger("camerashake_small");
		}

		if (killObject)
		{
			obj.Destruct(color, scoreModifier);
		}

		foreach (List<M3BaseTile> tileList in tilesByDistance)
		{
			foreach (M3BaseTile tile in tileList)
			{
				// Empty slots and tiles holding the source or the ignored object are skipped, so
				// neither of those objects is hit by the blast.
				if (tile == null || (tile.currentObject != null && (tile.currentObject == obj || tile.currentObject == ignoreObject)))
					continue;

				tile.OnHit(color, scoreModifier);
			}
			yield return new WaitForSeconds(0.05f);
		}

		Match3Grid.Instance.GridActions--;
	}

	public static void ExplodeSurroundingObjects(M3BaseObject obj, M3BaseTile currentTile)
	{		
		CFX_SpawnSystem.GetNextObject("blast").transform.position = obj.transform.position;

		Animator cameraAnimator = Camera.main.GetComponent<Animator>();
		cameraAnimator.SetTrigger("camerashake_small");
				
		int iCounter = 0;
		foreach (List<M3BaseTile> tileList in Match3Grid.Instance.grid.GetSurroundingTiles(currentTile, 4).GetFromOrigin(currentTile))
		{				
			iCounter++;
			// Per group count i: i=1 gives gravity 4 and pull -0.1, i=2 gives 2 and 0, and i=4
			// gives 1 and 0.2.
			float gravity = 4f / (float)iCounter; 
			float pull = (iCounter - 2f) * 0.1f;
			foreach (M3BaseTile tile in tileList)
			{
				Vector3 direction = (Match3Grid.Instance.GetPositionFromTile(tile) - obj.transform.position).normalized;
				ImpactGravityManager.Instance.AddImpact(tile, (direction * gravity), pull, 0.6f, 4, false);
			}
		}
		
		int numExplodedTiles = 0;
		foreach (M3BaseTile tile in Match3Grid.Instance.grid.GetSurroundingTiles(currentTile, 1))
		{
			if (tile.currentObject == null)
				continue;

			numExplodedTiles++;
			tile.OnHit(obj.color, 0f);
		}

		int comboModifier = Math.Max(ScoreManager.Instance.CurrentComboModifier, 1);
		M3Color clr = ScoreManager.Instance.ShowColoredSpecialCandyScore ? obj.color : M3Color.NONE;
		// Example: BaseScore 10, 8 occupied neighbours and combo 0 give 10*2*8*1 = 160.
		ScoreManager.Instance.AddScore(ScoreManager.Instance.BaseScore * 2 * numExplodedTiles * comboModifier, obj.transform.localPosition, clr);

		obj.DestructionFinished();
	}

}

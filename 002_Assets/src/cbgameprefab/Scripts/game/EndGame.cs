/*
 * Runs the end-of-level sequence as a coroutine. Once the grid is idle, it detonates every
 * remaining special object. It then turns each leftover move into a star that flies to a random
 * plain tile and makes it a random blast special, detonates those, and finally invokes the
 * callback. Each detonation pass sets Match3Grid.HasDoneMatchCheck to false and then spins until
 * GridActive is false and the flag is true again, so it relies on the grid to set that flag after
 * resolving a cascade. IsTriggering is true only during the first detonation pass of each round.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CandyBandit;

public static class EndGame
{
    /// <summary>
    /// Set to true once the sequence starts; nothing in this coroutine sets it back.
    /// </summary>
    public static bool IsInvoking = false;
    /// <summary>
    /// True while the first detonation pass of each round runs, and false during the follow-up
    /// pass.
    /// </summary>
    public static bool IsTriggering = false;

    /// <summary>
    /// Prefab names passed to the generator in OnEffectFinished; one is picked uniformly for each
    /// star that lands.
    /// </summary>
    private static List<string> specialObjects = new List<string>()
    {
        "VerticalBlast",
        "HorizontalBlast",
        "XBlast"
    };

    /// <summary>
    /// Hits one random tile holding a special object that is not Indestructible and not locked, and
    /// returns whether such a tile was found. Callers loop on it and wait for the grid to settle
    /// between calls, until it returns false.
    /// </summary>
    public static bool Trigger(M3BaseTile[][] grid)
    {
        List<M3BaseTile>tiles = 
            grid
            .ToTileList()
            .Where(t => 
                t.currentObject != null && 
                t.currentObject.SpecialObject != SpecialObjectType.NONE && 
                t.currentObject.SpecialObject != SpecialObjectType.Indestructible && 
                !t.IsLocked
            )
            .ToList();

        if (tiles.Any())
        {
            // Random.Range with int bounds excludes the upper bound, so the index stays inside the
            // list.
            var tile = tiles[Random.Range(0, tiles.Count)];

            tile.OnHit(M3Color.NONE);
            return true;
        }

        return false;
    }

    public static IEnumerator EndGameCoroutine(System.Action callback)
    {
        if (UIIngame.Instance.AvatarPanel.Ellie.gameObject.activeInHierarchy)
        {
            UIIngame.Instance.AvatarPanel.EllieAnimator.SetBool("HappyLoop", true);
        }

        yield return new WaitForSeconds(2.5f);

        // Paired with the decrement just before the callback at the end of the sequence.
        Match3Grid.Instance.GridActions++;
        Match3Grid.Instance.ShowHints = false;

        while(Match3Grid.Instance.GridActive() || !Match3Grid.Instance.HasDoneMatchCheck)
        {
            yield return null;
        }

        // Captured before any star is sent, because RemoveMove below lowers the live count while
        // the loop still needs the original number.
        int moves = MovesManager.Instance.MovesLeft();
        var grid = Match3Grid.Instance.grid;

        IsInvoking = true;

        ImpactGravityManager.Instance.SetEndGameSpeed();

        IsTriggering = true;

        while(Trigger(Match3Grid.Instance.grid))
        {
            Match3Grid.Instance.HasDoneMatchCheck = false;
            while (Match3Grid.Instance.GridActive() || !Match3Grid.Instance.HasDoneMatchCheck)
            {
                yield return null;
            }
        }

        IsTriggering = false;

        Match3Grid.Instance.HasDoneMatchCheck = false;

        while (Match3Grid.Instance.GridActive() || !Match3Grid.Instance.HasDoneMatchCheck)
        {
            yield return null;
        }

        // A second pass with IsTriggering false picks up specials created by the cascades of the
        // first pass.
        while (Trigger(Match3Grid.Instance.grid))
        {
            Match3Grid.Instance.HasDoneMatchCheck = false;
            while (Match3Grid.Instance.GridActive() || !Match3Grid.Instance.HasDoneMatchCheck)
            {
                yield return null;
            }
        }

        if(moves > 0)
        {
            yield return new WaitForSeconds(0.64f);
        }

		// Star targets are unlocked tiles holding a plain object. A chosen tile is removed from
		// this list, so each tile receives at most one star.
		var tiles = 
			grid
			.ToTileList()
			.Where(t =>  
				t.AllowsObjects() && 
				t.currentObject != null && 
				t.currentObject.SpecialObject == SpecialObjectType.NONE && 
				t.currentObject.SpecialObject != SpecialObjectType.Indestructible && 
				!t.IsLocked
			)
			.ToList();

        // Kept intact so moves beyond the number of plain tiles can still score at some tile.
        var tilesCopy = new List<M3BaseTile>(tiles);

		for (int i = 0; i < moves; i++)
		{
            if(tiles.Count > 0)
            {
                int randomIndex = Random.Range(0, tiles.Count);

                Transform from = UIIngame.Instance.UIMoves.movesLeft.transform;

                // Randomizes the bend of the curve in UI viewport space; for Random.value 0.5 the
                // control point is (0.975, 0.5).
                Vector2 controlPoint = Vector2.Lerp(new Vector2(1, 0.4f), new Vector2(0.95f, 0.6f), Random.value);

                // The sound suffix cycles 1, 2, 3 through i % 3 + 1, so the fifth star (i = 4)
                // plays suffix 2.
                EffectsHelper.Instance.EndGameStarEffect(
                    "EndGameStar",
                    from,
                    tiles[randomIndex].transform,
                    controlPoint,
                    0.89f,
                    new EffectsHelper.EndGameStarFinished(OnEffectFinished),
                    tiles[randomIndex],
                    "ingame_moves-flyingout_" + ((i % 3) + 1)
                );

                tiles.Remove(tiles[randomIndex]);

				MovesManager.Instance.RemoveMove();

                yield return new WaitForSeconds(0.2f);
            }
            else
            {
                // With an empty copy, Random.Range(0, 0) returns 0 and the Count check below skips
                // the score, but the move is still consumed.
                int randomIndex = Random.Range(0, tilesCopy.Count);
				MovesManager.Instance.RemoveMove();
                if (tilesCopy.Count > 0 && tilesCopy[randomIndex] != null && tilesCopy[randomIndex].currentObject != null)
                {
                    ScoreManager.Instance.AddScore(1000, tilesCopy[randomIndex].transform.position, tilesCopy[randomIndex].currentObject.color);
                }
                yield return new WaitForSeconds(0.1f);
            }
		}

        // Pauses only when stars were sent; 1 s is longer than the 0.89 s flight of the last star.
        if(moves > 0)
        {
            yield return new WaitForSeconds(1f);
        }

        while(Match3Grid.Instance.GridActive() || !Match3Grid.Instance.HasDoneMatchCheck)
        {
            yield return null;
        }

        // This second round detonates the blast specials that the stars scheduled.
        IsTriggering = true;

        while (Trigger(Match3Grid.Instance.grid))
        {
            Match3Grid.Instance.HasDoneMatchCheck = false;
            while (Match3Grid.Instance.GridActive() || !Match3Grid.Instance.HasDoneMatchCheck)
            {
                yield return null;
            }
        }

        IsTriggering = false;

        Match3Grid.Instance.HasDoneMatchCheck = false;

        while (Match3Grid.Instance.GridActive() || !Match3Grid.Instance.HasDoneMatchCheck)
        {
            yield return null;
        }

        while (Trigger(Match3Grid.Instance.grid))
        {
            Match3Grid.Instance.HasDoneMatchCheck = false;
            while (Match3Grid.Instance.GridActive() || !Match3Grid.Instance.HasDoneMatchCheck)
            {
                yield return null;
            }
        }

        yield return new WaitForSeconds(0.3f);

		Match3Grid.Instance.GridActions--;
        callback.Invoke();
    }

    /// <summary>
    /// Called when a star lands. It replaces the tile's object with a random blast special of the
    /// same color, adds 1000 points at the object's position, and clears HasDoneMatchCheck so the
    /// coroutine waits for the grid to process the spawn. It returns early if the tile or its
    /// object is gone.
    /// </summary>
    private static void OnEffectFinished(M3BaseTile tile = null)
    {
        if (tile == null || tile.currentObject == null)
        {
            return;
        }

        var gen = Match3Grid.Instance.currentGame.GetGenerator();

        int specialObjId = Random.Range(0, specialObjects.Count);
        var specialObject = gen.GetObject(specialObjects[specialObjId]);
        specialObject.color = tile.currentObject.color;


        tile.currentObject.Destruct();

        ScoreManager.Instance.AddScore(1000, tile.currentObject.transform.position, tile.currentObject.color);

        tile.scheduledToSpawn = specialObject;
        Match3Grid.Instance.HasDoneMatchCheck = false;
    }

}

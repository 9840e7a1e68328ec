/*
 * Supplies the objects that enter a column from above. Queued objects come first, then the
 * column's generator. PeekNext previews only queued objects, so that callers can test an object
 * before GetNext consumes it. Every object returned by GetNext is placed at Position, and its
 * colour is remembered for the end game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class SpawnPoint {
    public Queue<QueueObject> ObjectQueue;

	public Vector3 Position;
    public int FirstTileGridX;
    public int FirstTileGridY;
	public M3ObjectGenerator Generator;

    public float CandyBagSpawnChance;
    public float IngredientChance;
    public int QueuedIngredientChance;
	private M3Color previous;

	#region Constructor
	/// <summary>
	/// Bag and ingredient chances are set only after level 13. Collect and boss modes keep a bag
	/// chance of 5 and an ingredient chance of 0.45, and other modes use 0.15 and 0.35. Earlier
	/// levels leave both at zero.
	/// </summary>
	public SpawnPoint() {
        if (Match3Grid.Instance.currentLevel.LevelNumber > 13)
        {
            CandyBagSpawnChance = 5f;
            if (Match3Grid.Instance.currentGameMode is CollectCandyGameMode || Match3Grid.Instance.currentGameMode is BossGameMode)
            {
                IngredientChance = 0.45f;
            }
            else {
                CandyBagSpawnChance = 0.15f;
                IngredientChance = 0.35f;
            }
        }
        ObjectQueue = new Queue<QueueObject>();
    }
	#endregion

	/// <summary>
	/// Determines if the spawn point can spawn. A spawn point will spawn when the first 
	/// tile is reachable and empty.
	/// </summary>
	public bool CanSpawn() {
		M3BaseTile tile = Match3Grid.Instance.grid[FirstTileGridX][FirstTileGridY];
		return tile.AllowsObjects() && tile.currentObject == null;
	}

    /// <summary>
    /// Objects come out in the order they were enqueued, ahead of any generated ones.
    /// </summary>
    public void Enqueue(ICollection<QueueObject> objects) {
        foreach (var item in objects)
        {
            ObjectQueue.Enqueue(item);
        }
    }

    public M3BaseTile FirstTile() {
        return Match3Grid.Instance.grid[FirstTileGridX][FirstTileGridY];
    }

	/// <summary>
	/// An IngredientBox entry is swapped for the generator's object name for its colour, and a
	/// colour other than NONE overrides the created object's colour. While EndGame.IsInvoking,
	/// generation passes the previous colour and zero bag and ingredient chances.
	/// </summary>
	public M3BaseObject GetNext() {
        M3BaseObject objectToReturn = null;
		if (ObjectQueue != null && ObjectQueue.Count > 0) {            
            QueueObject qo = ObjectQueue.Dequeue();
            if (qo.PrefabName.Contains("IngredientBox"))
            {
                qo.PrefabName = Generator.GetObjectName(qo.Color);
            }
            objectToReturn = Generator.GetObject(qo.PrefabName);

            if (qo.Color != M3Color.NONE) {
                objectToReturn.color = qo.Color;
            }
		}
		else {
			M3Color colorToInclude = EndGame.IsInvoking ? previous : M3Color.NONE;
			objectToReturn = Generator.GetNextObject(colorToInclude, EndGame.IsInvoking ? 0 : CandyBagSpawnChance, EndGame.IsInvoking ? 0 : IngredientChance);
		}
		previous = objectToReturn.color;
		objectToReturn.transform.position = Position;
		
        return objectToReturn;
    }
	
	/// <summary>
	/// Don't use Generator.GetObject when peeking because it will move counters.
	/// </summary>
	public M3BaseObject PeekNext() {
		M3BaseObject objectToReturn;
		if (ObjectQueue != null && ObjectQueue.Count > 0) {
            QueueObject qo = ObjectQueue.Peek();
			objectToReturn = Generator.PeekObject(qo.PrefabName);
		}
		else {
			return null;
		}
		return objectToReturn;
	}

    public class QueueObject {
        public string PrefabName;
        public M3Color Color;
    }
}

using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// Spawn point tile is the object that can be at the bottom of any column to move objects to spawn queues.
/// </summary>
public class SpawnPointTile : M3BaseTile, ISettingsObject
{
	public SpawnPoint SpawnPoint;
	//Spawn point will create its queue on start, but we need to cache serialized qunqueue before hand, because the spawn point might be the objects that get loaded first.
	private List<SpawnPoint.QueueObject> tempQueue;

	void Start()
	{
		// Logging does not stop execution, and the next line reads the row at gridY + 1.
		if (gridY + 1 >= Match3Grid.Instance.MaxY)
		{
			Debug.LogError("SpawnPointTile can not be at bottom of grid!");
		}
		// Spawned objects start at the tile directly below.
		var belowTile = Match3Grid.Instance.grid[gridX][gridY + 1];
		SpawnPoint = new SpawnPoint
		{
			Position = Match3Grid.Instance.GetPositionFromTile(this),
			Generator = Match3Grid.Instance.currentGame.GetGenerator(),
			FirstTileGridX = belowTile.gridX,
			FirstTileGridY = belowTile.gridY
		};
		// Settings are deserialized before Start, so the cached queue is applied here.
		if (tempQueue != null)
		{
			SpawnPoint.Enqueue(tempQueue);
		}
	}

	public void DeserializeSettings(JObject settings)
	{
		// Each "seed" entry needs "path". "color" is optional and is cast from an int, and without
		// it the default colour remains.
		var queue = settings["seed"].Values<JObject>();
		List<SpawnPoint.QueueObject> temp = new List<SpawnPoint.QueueObject>();
		foreach (var item in queue)
		{
			SpawnPoint.QueueObject obj = new SpawnPoint.QueueObject
			{
				PrefabName = item["path"].ToString()
			};
			JToken token;
			if (item.TryGetValue("color", out token))
			{
				obj.Color = (M3Color)((int)token);
			}
			temp.Add(obj);
		}
		this.tempQueue = temp;
	}
}

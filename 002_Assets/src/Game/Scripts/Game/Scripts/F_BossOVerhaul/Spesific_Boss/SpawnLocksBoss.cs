/*
 * Boss whose spawn appends a lock tile on a random cell that allows objects and has no underlying
 * tile, and does nothing when no such cell exists. Its explicit IBoss members only forward to the
 * SpawnBoss base.
 */
using System.Linq;
using UnityEngine;

class SpawnLocksBoss : SpawnBoss, IBoss {
    protected override void SpawnOnGrid() {
        var emptyTiles =
            Match3Grid.Instance.grid.ToTileList().Where(t => t.allowObjects && t.UnderlyingTile == null).ToList();
        if (emptyTiles.Count == 0) return;
        // With int arguments the upper bound is excluded, so the index always lands inside the
        // list.
        int chosenIndex = Random.Range(0, emptyTiles.Count);

        var spawnInfo = new SpawnInfo();
        spawnInfo.prefab = "lock";
        spawnInfo.x = emptyTiles[chosenIndex].gridX;
        spawnInfo.y = emptyTiles[chosenIndex].gridY;
        var tile = M3BaseTile.CreateTile(spawnInfo);

        Match3Grid.Instance.grid.AppendTile(tile, emptyTiles[chosenIndex].gridX, emptyTiles[chosenIndex].gridY);
    }

    void IBoss.Init() {
        Init();
    }

    void IBoss.GameStarted() {
        GameStarted();
    }

    string IBoss.Name { get { return Name; } set { Name = value; } }
    int IBoss.MaxHealth { get { return MaxHealth; } set { MaxHealth = value; } }
    int IBoss.CurrentHealth { get { return CurrentHealth; } }
    System.Collections.Generic.List<M3Color> IBoss.DangerousColors { get { return DangerousColors; } set { DangerousColors = value; } }
}

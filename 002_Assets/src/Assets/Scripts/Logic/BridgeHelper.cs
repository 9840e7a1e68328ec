/*
 * Holds static state for bridge levels that persists across levels until reset: the highest
 * registered column, the leftmost bridge tile, the bandit's previous tile, and counts of spawned
 * and hooked bridge parts. IsFinished compares those counts, so it is already true when no parts
 * have spawned.
 */
using System.Linq;
using UnityEngine;

public static class BridgeHelper
{
    public static int LastXPosition = -1;
    public static M3BaseTile FriendlyBanditPreviousTile;
    public static M3BaseTile FirstTile;
    public static int FirstTileX;
    public static int FirstTileY;
    public static bool AllBridgePartsHasSpawned;

    public static void AddTile(M3BaseTile tile)
    {
    }

    public static M3BaseTile PrevTile;
    
    public static void SetFirstTile()
    {
        var l = GameObject.FindObjectsOfType<BridgeTile>().Select(t => t as M3BaseTile).ToList();
        l.AddRange(GameObject.FindObjectsOfType<UnfinishedBridgeTile>().Select(t=> t as M3BaseTile));
        // The leftmost of all BridgeTile and UnfinishedBridgeTile objects in the scene; First
        // throws if there are none.
        FirstTile = l.Where(n => n != null).OrderBy(n => n.gridX).First();
        FirstTileX = FirstTile.gridX;
        FirstTileY = FirstTile.gridY;
        AllBridgePartsHasSpawned = false;
        FriendlyBanditPreviousTile = null;
    }

    public static void RegisterXPosition(int pos)
    {
        // Keeps the maximum: starting from -1, registering 3 and then 2 leaves 3.
        if (pos > LastXPosition) LastXPosition = pos;
    }
    public static void ClearData()
    {
        LastXPosition = -1;
        builtBridges = 0;
        spawnedBridgeTiles = 0;
    }
    static int builtBridges = 0;
    static int spawnedBridgeTiles = 0;
    public static void UnfinishedBridgeSpawned()
    {
        spawnedBridgeTiles++;
    }
    public static void BridgePartHooked()
    {
        builtBridges++;
    }
    public static bool IsFinished()
    {
        return builtBridges >= spawnedBridgeTiles;
    }

    public static bool BridgeIsNotStraight;
}

/*
 * Classifies a set of grid tiles by shape from each tile's gridX and gridY, either through
 * coordinate averages or by comparing every tile with the first one.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class M3BaseTileExtensions
{
    public static bool IsLShaped(this List<M3BaseTile> tiles)
    {
        float averageX = 0;
        float averageY = 0;

        foreach (M3BaseTile tile in tiles)
        {
            averageX += tile.gridX;
            averageY += tile.gridY;
        }

        averageX /= tiles.Count;
        averageY /= tiles.Count;

        // Example L: (0,0),(0,1),(0,2),(1,0),(2,0) average to (0.6,0.6), which no tile matches, so
        // the result is true.
        foreach (M3BaseTile tile in tiles)
        {
            if (tile.gridX == averageX || tile.gridY == averageY)
                return false;
        }

        return true;
    }

    public static bool IsTShaped(this List<M3BaseTile> tiles)
    {
        float averageX = 0;
        float averageY = 0;

        foreach (M3BaseTile tile in tiles)
        {
            averageX += tile.gridX;
            averageY += tile.gridY;
        }

        averageX /= tiles.Count;
        averageY /= tiles.Count;

        // Example T: (0,0),(1,0),(2,0),(1,1),(1,2) average to (1,0.6); x of 1 is matched and y of
        // 0.6 is not, so the result is true.
        bool shouldBeShared = tiles.Any(t => t.gridX == averageX);
        bool otherShouldBeShared = tiles.Any(t => t.gridY == averageY);

        return (shouldBeShared && !otherShouldBeShared) || (otherShouldBeShared && !shouldBeShared);
    }

    public static bool IsHorizontal(this List<M3BaseTile> tiles)
    {
        // True when every tile shares the first tile's gridX; an empty list also gives true
        // because the lambda never runs.
        return tiles.Count(t => t.gridX == tiles[0].gridX) == tiles.Count;
    }

    public static bool IsVertical(this List<M3BaseTile> tiles)
    {
        return tiles.Count(t => t.gridY == tiles[0].gridY) == tiles.Count;        
    }

    public static bool IsColorBomb(this List<M3BaseTile> tiles)
    {
        return tiles.Count(t => t.gridX == tiles[0].gridX) >= 5 || tiles.Count(t => t.gridY == tiles[0].gridY) >= 5;
    }
}

/*
 * Puts a bridge piece on top of a freshly created standard tile and picks a bend sprite from which
 * neighbouring cells hold bridge tiles. SetGridPosition builds the underlying tile only on the
 * first placement and reports every placement to BridgeHelper. FindNeighborBridgeTile scans the
 * four orthogonal cells of Match3Grid.Instance.grid. SetSprite calls it twice to find two distinct
 * neighbours, then rotates the bend to join them. Neighbours must already be in the grid when
 * SetSprite runs, or they are not found.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class UnfinishedBridgeTile : M3BaseTile
{
    /// <summary>
    /// Assigned only when the two neighbours form a corner; a straight run keeps whatever sprite
    /// the renderer already has.
    /// </summary>
    public Sprite RainbowBridgeBend;

    /// <summary>
    /// Both neighbour fields are written only by SetSprite. When a tile has a single neighbour,
    /// both fields hold the same tile.
    /// </summary>
    private M3BaseTile firstNeighborTile;
    private M3BaseTile secondNeighborTile;

    public override void SetGridPosition(int x, int y)
    {
        // The first placement creates the tile underneath; later calls only re-assert
        // ForceNoBorder on the existing one. BridgeHelper.AddTile therefore runs once per tile,
        // while UnfinishedBridgeSpawned and RegisterXPosition run on every call.
        if (UnderlyingTile == null)
        {
            var SpawnInfo = new SpawnInfo();
            SpawnInfo.x = x;
            SpawnInfo.y = y;
            SpawnInfo.prefab = "standard";

            UnderlyingTile = CreateTile(SpawnInfo);
            UnderlyingTile.allowObjects = false;
            UnderlyingTile.ForceNoBorder = true;
            if (UnderlyingTile is BaseTile) ((BaseTile)UnderlyingTile).HideBackground = false;

            PlaceUnderlying(UnderlyingTile, x, y);
            BridgeHelper.AddTile(this);
        }
        else
        {
            UnderlyingTile.ForceNoBorder = true;
        }

        BridgeHelper.UnfinishedBridgeSpawned();
        BridgeHelper.RegisterXPosition(x);
        base.SetGridPosition(x, y);
    }

    public M3BaseTile NextTile(M3BaseTile previous)
    {
        return FindNeighborBridgeTile(previous);
    }

    /// <summary>
    /// A null previous becomes this; no neighbour can equal this, so nothing is excluded. Each
    /// later check overwrites result, so priority is down (y-1), then up, then left, then right.
    /// With no match, previous is returned. Example at (3,3) with bridges at (4,3) and (3,2): the
    /// first call returns (3,2); the second call, given (3,2), skips it and returns (4,3).
    /// </summary>
    private M3BaseTile FindNeighborBridgeTile(M3BaseTile previous)
    {
        if (previous == null)
        {
            previous = this;
        }

        M3BaseTile result = previous;

        // The bound keeps gridX+1 a valid column index, and the previous check excludes the tile
        // we came from by reference.
        if (gridX + 1 <= Match3Grid.Instance.MaxX - 1 && previous != Match3Grid.Instance.grid[gridX + 1][gridY])
        {
            if (Match3Grid.Instance.grid[gridX + 1][gridY] is UnfinishedBridgeTile ||
                Match3Grid.Instance.grid[gridX + 1][gridY] is BridgeTile)
            {
                result = Match3Grid.Instance.grid[gridX + 1][gridY];
            }
        }

        if (gridX - 1 >= 0 && previous != Match3Grid.Instance.grid[gridX - 1][gridY])
        {
            if (Match3Grid.Instance.grid[gridX - 1][gridY] is UnfinishedBridgeTile ||
                Match3Grid.Instance.grid[gridX - 1][gridY] is BridgeTile)
            {
                result = Match3Grid.Instance.grid[gridX - 1][gridY];
            }
        }

        if (gridY + 1 <= Match3Grid.Instance.MaxY - 1 && previous != Match3Grid.Instance.grid[gridX][gridY + 1])
        {
            if (Match3Grid.Instance.grid[gridX][gridY + 1] is UnfinishedBridgeTile ||
                Match3Grid.Instance.grid[gridX][gridY + 1] is BridgeTile)
            {
                result = Match3Grid.Instance.grid[gridX][gridY + 1];
            }
        }

        if (gridY - 1 >= 0 && previous != Match3Grid.Instance.grid[gridX][gridY - 1])
        {
            if (Match3Grid.Instance.grid[gridX][gridY - 1] is UnfinishedBridgeTile ||
                Match3Grid.Instance.grid[gridX][gridY - 1] is BridgeTile)
            {
                result = Match3Grid.Instance.grid[gridX][gridY - 1];
            }
        }

        return result;
    }

    public void SetSprite()
    {
        SpriteRenderer myOwnSpriteRenderer = GetComponentInChildren<SpriteRenderer>();

        List<M3BaseTile> connectedBridgeTiles = new List<M3BaseTile>();

        firstNeighborTile = FindNeighborBridgeTile(null);
        secondNeighborTile = FindNeighborBridgeTile(firstNeighborTile);

        connectedBridgeTiles.Add(firstNeighborTile);
        connectedBridgeTiles.Add(secondNeighborTile);

        // The two results are equal when there is at most one neighbour. With one neighbour A, the
        // second call excludes A, finds nothing and returns A. With none, both calls return this.
        // Either way the sprite and rotation stay untouched.
        if (firstNeighborTile == secondNeighborTile)
        {
            return;
        }

        // For two distinct orthogonal neighbours, at most one of the four corner tests can match.
        // A straight pair, such as left and right, matches none. This test covers right plus
        // below.
        if (connectedBridgeTiles.Any(t => t.gridX > gridX) &&
            connectedBridgeTiles.Any(t => t.gridY < gridY))
        {
            myOwnSpriteRenderer.sprite = RainbowBridgeBend;
            this.transform.localEulerAngles = new Vector3(0, 180, 270);
        }

        // This is the left-plus-above corner. It sets only the sprite and keeps the current
        // localEulerAngles, which act as the bend's default orientation.
        if (connectedBridgeTiles.Any(t => t.gridX < gridX) &&
            connectedBridgeTiles.Any(t => t.gridY > gridY))
        {
            myOwnSpriteRenderer.sprite = RainbowBridgeBend;
        }

        // This is the right-plus-above corner, turned 90 degrees about Z.
        if (connectedBridgeTiles.Any(t => t.gridX > gridX) &&
            connectedBridgeTiles.Any(t => t.gridY > gridY))
        {
            myOwnSpriteRenderer.sprite = RainbowBridgeBend;
            this.transform.localEulerAngles = new Vector3(0, 0, 90);
        }

        // This is the left-plus-below corner.
        if (connectedBridgeTiles.Any(t => t.gridX < gridX) &&
            connectedBridgeTiles.Any(t => t.gridY < gridY))
        {
            myOwnSpriteRenderer.sprite = RainbowBridgeBend;
            this.transform.localEulerAngles = new Vector3(0, -180, 180);
        }
    }
}

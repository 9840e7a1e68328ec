/*
 * Bridge cell that finds its adjacent bridge cells and uses a bent sprite where the bridge turns.
 * SetGridPosition places an object-free standard tile underneath it, registers with BridgeHelper
 * and, once the grid is loaded, calls SetSprite. SetSprite runs FindNeighborBridgeTile twice to
 * get the two cells this piece joins. NextTile exposes the same search so a caller can follow the
 * bridge cell by cell.
 */
using System.Linq;
using UnityEngine;
public class BridgeTile : M3BaseTile {
    public Sprite RainbowBridgeBend;
    
    private M3BaseTile firstNeighborTile;
    private M3BaseTile secondNeighborTile;
    
    private int prevTileX = 0;
    private int prevTileY = 0;

    public override void SetGridPosition(int x, int y) {
        // The underlying tile is created only on the first call; later calls just set
        // ForceNoBorder again so the border logic draws no edges around it.
        if (this.UnderlyingTile == null) {
            SpawnInfo info = new SpawnInfo();
            info.x = x;
            info.y = y;
            info.prefab = "standard";
            this.UnderlyingTile = M3BaseTile.CreateTile(info);
            this.UnderlyingTile.allowObjects = false;
            this.UnderlyingTile.ForceNoBorder = true;
            BridgeHelper.AddTile(this);
            M3BaseTile.PlaceUnderlying(UnderlyingTile, x, y);
        }
        else {
            this.UnderlyingTile.ForceNoBorder = true;
        }
        BridgeHelper.RegisterXPosition(x);
        base.SetGridPosition(x, y);
        // Before the grid is loaded its neighbours may not be in place yet, so the sprite is not
        // set.
        if (Match3Grid.Instance.isLoaded) SetSprite();
    }

    public M3BaseTile NextTile(M3BaseTile previous) {
        return FindNeighborBridgeTile(previous);
    }

    public override bool AllowsObjects(M3BaseObject obj) {
        if (obj is BridgePart) return false;
        return base.AllowsObjects(obj);
    }

    public override bool IsLocked {
        // Locked only while a FriendlyBandit occupies the cell; assignments are ignored.
        get { return currentObject && currentObject is FriendlyBandit; }
        set { }
    }

    /// <summary>
    /// Checks right, left, below (y+1) and above (y-1) in that order, skipping previous. A later
    /// match overwrites an earlier one, so among several candidates the one above wins. A cell
    /// counts if it is an UnfinishedBridgeTile or a BridgeTile, or sits over a BridgeTile. With no
    /// candidate it returns previous, or this when previous is null.
    /// </summary>
    private M3BaseTile FindNeighborBridgeTile(M3BaseTile previous) {
        if (previous == null) {
            previous = this;
        }
        M3BaseTile neighbor = previous;
        if (gridX + 1 <= Match3Grid.Instance.MaxX - 1 && previous != Match3Grid.Instance.grid[gridX + 1][gridY]) {
            if (Match3Grid.Instance.grid[gridX + 1][gridY] is UnfinishedBridgeTile || Match3Grid.Instance.grid[gridX + 1][gridY] is BridgeTile || Match3Grid.Instance.grid[gridX + 1][gridY].UnderlyingTile is BridgeTile) {
                neighbor = Match3Grid.Instance.grid[gridX + 1][gridY];
            }
        }
        if (gridX - 1 >= 0 && previous != Match3Grid.Instance.grid[gridX - 1][gridY]) {
            if (Match3Grid.Instance.grid[gridX - 1][gridY] is UnfinishedBridgeTile || Match3Grid.Instance.grid[gridX - 1][gridY] is BridgeTile || Match3Grid.Instance.grid[gridX - 1][gridY].UnderlyingTile is BridgeTile) {
                neighbor = Match3Grid.Instance.grid[gridX - 1][gridY];
            }
        }
        if (gridY + 1 <= Match3Grid.Instance.MaxY - 1 && previous != Match3Grid.Instance.grid[gridX][gridY + 1]) {
            if (Match3Grid.Instance.grid[gridX][gridY + 1] is UnfinishedBridgeTile || Match3Grid.Instance.grid[gridX][gridY + 1] is BridgeTile || Match3Grid.Instance.grid[gridX][gridY + 1].UnderlyingTile is BridgeTile) {
                neighbor = Match3Grid.Instance.grid[gridX][gridY + 1];
            }
        }
        if (gridY - 1 >= 0 && previous != Match3Grid.Instance.grid[gridX][gridY - 1]) {
            if (Match3Grid.Instance.grid[gridX][gridY - 1] is UnfinishedBridgeTile || Match3Grid.Instance.grid[gridX][gridY - 1] is BridgeTile || Match3Grid.Instance.grid[gridX][gridY - 1].UnderlyingTile is BridgeTile) {
                neighbor =  Match3Grid.Instance.grid[gridX][gridY - 1];
            }
        }
        return neighbor;
    }

    public void SetSprite() {
        
        SpriteRenderer r = GetComponentInChildren<SpriteRenderer>();

        var tiles = new System.Collections.Generic.List<M3BaseTile>();
        
        firstNeighborTile = FindNeighborBridgeTile(null);
        secondNeighborTile = FindNeighborBridgeTile(firstNeighborTile);

        tiles.Add(firstNeighborTile);
        tiles.Add(secondNeighborTile);

        // The two are equal when fewer than two neighbours are found, such as at an end piece, and
        // the sprite is then left as it is.
        if (firstNeighborTile == secondNeighborTile) {
            return;
        }

        // Straight runs (left with right, or above with below) match none of these tests and keep
        // their sprite. This case has one neighbour to the right and one above.
        if (tiles.Any(t => t.gridX > gridX) && tiles.Any(t => t.gridY < gridY)) {
            r.sprite = RainbowBridgeBend;
            transform.localEulerAngles = new Vector3(0, 180, 270);
            return;
        }

        // Left with below uses the bend unrotated; the other three cases rotate it.
        if (tiles.Any(t => t.gridX < gridX) && tiles.Any(t => t.gridY > gridY)) {
            r.sprite = RainbowBridgeBend;
            return;
        }
        

        if (tiles.Any(t => t.gridX > gridX) && tiles.Any(t => t.gridY > gridY)) {
            r.sprite = RainbowBridgeBend;
            transform.localEulerAngles = new Vector3(0, 0, 90);
            return;
        }

        if (tiles.Any(t => t.gridX < gridX) && tiles.Any(t => t.gridY < gridY)) {
            r.sprite = RainbowBridgeBend;
            transform.localEulerAngles = new Vector3(0, -180, 180);
            return;
        }
    }
}

/*
 * Falling bridge piece that repairs one gap in the level's bridge once it reaches a bridge tile or
 * falls past one. Hits leave it alone: Destruct returns null and IsDestructable is false. Instead
 * it listens to GridStable, where each stable grid shifts its row history. BuildBridge then checks
 * whether the piece sits on a bridge tile, sits just above one, or fell past one since the last
 * stable state. On success the bridge chain is walked from BridgeHelper's first tile, and the
 * first unfinished tile found is replaced. The piece then unsubscribes and removes itself through
 * the base Destruct.
 */
using UnityEngine;

public class BridgePart : M3BaseObject
{
    public GameObject rainbowBridgeReachbottomParticles;
    public bool IsShowingFX { get; set; }

    /// <summary>
    /// lastRainbow is per instance, so the 1.5 throttle only spaces calls made by the same piece;
    /// -1 in the row fields means no row has been recorded yet.
    /// </summary>
    private float lastRainbow;
    private int lastYPos = -1;
    private int currentYPos = -1;

    public override SpecialObjectType SpecialObject
    {
        get { return SpecialObjectType.Indestructible; }
    }

    public override bool IsDestructable()
    {
        return false;
    }

    void Awake()
    {
        Match3Grid.Instance.GridStable += OnGridStable;
    }

    private void Start()
    {
        if (currentTile)
        {
            currentYPos = currentTile.gridY;
        }
    }

    /// <summary>
    /// A piece already on the grid may not drop into a bridge tile; one without a tile yet may land
    /// anywhere.
    /// </summary>
    public override bool CanFallToTile(M3BaseTile tile)
    {
        if (tile is BridgeTile && currentTile)
            return false;

        return true;
    }

    public override void AssignedToTile()
    {
        if (!IsShowingFX && ShouldShowWaitngFX()) ShowWaitngFX();
        base.AssignedToTile();
    }

    private void ShowWaitngFX()
    {
        IsShowingFX = true;
        rainbowBridgeReachbottomParticles.SetActive(true);
    }

    /// <summary>
    /// Mirrors the three tile conditions BuildBridge checks, so the waiting effect marks a piece
    /// that is about to build.
    /// </summary>
    bool ShouldShowWaitngFX()
    {
        if (IsOnBridgeTile()) return true;

        // The row below is gridY + 1; it is only checked for rows before MaxY - 1.
        if (currentTile.gridY < Match3Grid.Instance.MaxY - 1)
            if (IsOverUnfinishedBridge() || IsOverFinishedBridge())
                return true;

        if (HasPassedBridge()) return true;

        return false;
    }

    void OnGridStable()
    {
        if (!currentTile)
        {
            return;
        }

        // Shifting the rows on every stable grid lets HasPassedBridge compare where the piece
        // rested at the previous and the current stable state.
        lastYPos = currentYPos;
        currentYPos = currentTile.gridY;

        if (gameObject.activeSelf && !EndGame.IsInvoking)
        {
            BuildBridge();
        }
    }

    void BuildBridge()
    {
        if (!currentTile)
        {
            return;
        }

        // Each case builds, unsubscribes so the piece reacts once, removes the piece through
        // base.Destruct (the override does nothing) with modifier 10, and requests a new match
        // check. Only the first case returns.
        if (IsOnBridgeTile())
        {
            BuildBridgeFromLeftToRight();
            Match3Grid.Instance.GridStable -= OnGridStable;
            base.Destruct(M3Color.NONE, 10);
            Match3Grid.Instance.HasDoneMatchCheck = false;
			RemoveWaitFX();
            return;
        }
        else if (currentTile.gridY < Match3Grid.Instance.MaxY - 1)
        {
            if (IsOverFinishedBridge() || IsOverUnfinishedBridge())
            {
                BuildBridgeFromLeftToRight();
                Match3Grid.Instance.GridStable -= OnGridStable;
                base.Destruct(M3Color.NONE, 10);
                Match3Grid.Instance.HasDoneMatchCheck = false;
				RemoveWaitFX();
            }
        }
        if (HasPassedBridge())
        {
            BuildBridgeFromLeftToRight();
            Match3Grid.Instance.GridStable -= OnGridStable;
            base.Destruct(M3Color.NONE, 10);
            Match3Grid.Instance.HasDoneMatchCheck = false;
			RemoveWaitFX();
        }        
    }

	private void RemoveWaitFX()
	{
		IsShowingFX = false;
		rainbowBridgeReachbottomParticles.SetActive(false);
	}

    private void BuildBridgeFromLeftToRight()
    {
        if (BridgeHelper.IsFinished())
        {
            return;
        }

        int builtBridges = UserPrefs.GetInt("BuiltBridges", 0);
        UserPrefs.SetInt("BuiltBridges", builtBridges + 1);
		AchievementManager.UnlockBridgeAchivements();

        M3BaseTile tile = Match3Grid.Instance.grid[BridgeHelper.FirstTileX][BridgeHelper.FirstTileY];
        // sentinel caps the walk at 100 steps, so a chain that loops or never reaches an
        // unfinished tile still ends.
        int sentinel = 0;
        M3BaseTile prevTile = null;
        while (tile != null)
        {
            sentinel++;
            if (sentinel > 100)
            {
                break;
            }

            // NextTile receives the tile visited before the current one (null on the first step);
            // a tile of neither bridge type is expected to have a BridgeTile underneath it.
            M3BaseTile tempTile = prevTile;
            prevTile = tile;

            if (tile is UnfinishedBridgeTile) tile = ((UnfinishedBridgeTile)tile).NextTile(tempTile);
            else if (tile is BridgeTile) tile = ((BridgeTile)tile).NextTile(tempTile);
            else tile = ((BridgeTile)tile.UnderlyingTile).NextTile(tempTile);

            if (tile is UnfinishedBridgeTile)
            {
                int xPos = currentTile.gridX;
                int yPos = currentTile.gridY;

                CFX_SpawnSystem.GetNextObject("RainbowBridgeParticles", true).transform.position = Match3Grid.Instance.GetPositionFromGrid(tile.gridX, tile.gridY) + Vector3.back * 4;
                CFX_SpawnSystem.GetNextObject("bridgeRepairParticles", true).transform.position = Match3Grid.Instance.GetPositionFromGrid(tile.gridX, tile.gridY) + Vector3.back * 4;
                RainbowAllTheWay();
                // CreateTile reads only the prefab name, so x and y here do not affect placement;
                // ReplaceTile takes the gap's own coordinates.
                SpawnInfo si = new SpawnInfo()
                {
                    prefab = "bridge",
                    x = xPos,
                    y = yPos
                };

                Match3Grid.Instance.grid.ReplaceTile(M3BaseTile.CreateTile(si), tile.gridX, tile.gridY);
                UIIngame.Instance.UIBuildBridgePanel.UpdateBridgePartsLeft();
                // Setting tile to null ends the walk after this one gap is filled.
                tile = null;
            }
        }
    }

    private void RainbowAllTheWay()
    {
        // Calls within 1.5 of the last rainbow skip both the helper notification and the effects.
        if (lastRainbow > Time.time - 1.5) return;
        BridgeHelper.BridgePartHooked();

        lastRainbow = Time.time;

        UIIngame.Instance.AvatarPanel.EllieAnimator.SetTrigger("Happy");
        CBAudioManager.Instance.PlaySound("ingame_bridge-into-place");

        GameObject rainbow = CFX_SpawnSystem.GetNextObject("Rainbow", true);
        rainbow.transform.position = Camera.main.transform.position + new Vector3(0, -10, 4);

        // The rainbow's renderers are moved to the foreground sorting layer.
        Renderer[] renderers = rainbow.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
            renderer.sortingLayerName = "foreground";
    }

    public override M3BaseObject Destruct(M3Color hitByColor, float scoreModifier)
    {
        return null;
    }

    public override void PlayLandingSound()
    {
        CBAudioManager.Instance.PlaySound("ingame_bridge-falling-down", this.transform.position - Vector3.forward, 0.05f, 0.5f, 0f, false, 128);
    }

    private bool IsOnBridgeTile()
    {
		return Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY] is BridgeTile
		       || Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY].UnderlyingTile is BridgeTile;
    }

    private bool IsOverUnfinishedBridge()
    {
		return  Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY+1] is UnfinishedBridgeTile
		       || Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY+1].UnderlyingTile is UnfinishedBridgeTile;
    }

    bool IsOverFinishedBridge()
    {
        return Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY+1] is BridgeTile
               || Match3Grid.Instance.grid[currentTile.gridX][currentTile.gridY+1].UnderlyingTile is BridgeTile;
    }

    bool HasPassedBridge()
    {
        // Needs two recorded rows and a downward move (a larger gridY). Only the rows strictly
        // between are scanned: last 2 and current 6 checks rows 3, 4 and 5. The current row is
        // covered by IsOnBridgeTile.
        if (currentYPos < 0 || lastYPos < 0) return false;

        if (currentYPos <= lastYPos) return false;

        for (int y = lastYPos + 1; y < currentYPos; y++)
        {
            if (Match3Grid.Instance.grid[currentTile.gridX][y] is BridgeTile
                || Match3Grid.Instance.grid[currentTile.gridX][y].UnderlyingTile is BridgeTile
                || Match3Grid.Instance.grid[currentTile.gridX][y] is UnfinishedBridgeTile
                || Match3Grid.Instance.grid[currentTile.gridX][y].UnderlyingTile is UnfinishedBridgeTile)
            {
                return true;
            }
        }

        return false;
    }
}

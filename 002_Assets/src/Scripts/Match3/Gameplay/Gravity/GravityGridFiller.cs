/*
 * Drops and spawns objects column by column after tiles are cleared. Fill hands every column to
 * DoOneLine, which first spawns objects scheduled on empty tiles and then asks
 * ImpactGravityManager to start a fall for each empty receiving tile, scanning from the bottom row
 * (highest y) upward. The shared movedTiles list records every change, and its count becomes the
 * result. The static helpers decide whether a tile can receive an object by walking upward through
 * fall-through tiles, teleporters, bridges and spawn points.
 */
using System.Collections.Generic;
using System.Linq;

public class GravityGridFiller: IM3GridFiller
{
    public bool Fill(Match3Grid match3Grid, M3ObjectGenerator generator)
    {
        List< M3BaseTile> movedTiles= new List<M3BaseTile>();

        M3BaseTile[][] grid = Match3Grid.Instance.grid;

        // While the gravity manager is still active, the grid is left untouched and true is
        // returned, which is the same result a caller gets when tiles did move.
        if (ImpactGravityManager.Instance.IsActive())
        {
            return true;

        }
        for(int i = 0; i < grid.Length; i++)
        {
            DoOneLine(grid[i], movedTiles);
        }

        return movedTiles.Count > 0;
    }
    private void DoOneLine(M3BaseTile[] line, List<M3BaseTile> movedTiles)
    {    
        FillWithSpawn (line, movedTiles);
        //should only fall when no other teleporter is present down the line
        if (line.Any (t => t is TeleportIn))
        {
            if (!line.Any (t => t is TeleportOut))
            {
                M3BaseTile teleporter = line.First (t => t is TeleportIn);
                M3BaseTile outTile = ((TeleportIn)teleporter).GetOutPosition ();
                M3BaseTile[][] grid = Match3Grid.Instance.grid;
                DoOneLine (grid [outTile.gridX], movedTiles);
            }
        }

        for (int i = line.Length - 1; i >= 0; i--)
        {
            M3BaseTile tile = line[i];
      
            // an empty tile that accepts an object lets the objects above it fall down
            if (TileAllowsObject(tile) && !tile.allowObjectFallThrough)
            {
                if (ImpactGravityManager.Instance.SetNewGravityLine(tile))
                {
                    movedTiles.Add(tile);
                }
            }
        }
    }

    private void FillWithSpawn(M3BaseTile[] line, List<M3BaseTile> movedTiles)
    {
        for (int i = line.Length - 1; i >= 0; i--)
        {
            if (line[i].currentObject != null) // not null, means already moved to lower tile
            {
                continue;
            }

            if (line[i].scheduledToSpawn)
            {
                if (line[i].currentObject == null || !line[i].currentObject.ScheduledForDestruct)
                {
                    SweetDebug.Assert(line[i].currentObject == null, "Tried to spawn object in tile with object. tile: "+ line[i].scheduledToSpawn + " , "+line[i].currentObject);
                    Spawn(line[i], movedTiles);
                }
            }
        }
    }

    private void Spawn(M3BaseTile tile, List<M3BaseTile> movedTiles)
    {
        M3BaseObject objToSpawn = tile.scheduledToSpawn;
        // Clearing the schedule means a later FillWithSpawn pass skips this tile even if it
        // becomes empty again.
        tile.scheduledToSpawn = null;
        Match3Grid.Instance.AssignTile(tile, objToSpawn, AssignAction.SPAWN, 0.5f);
        movedTiles.Add(tile);
    }
          
    public static bool TileAllowsObject(M3BaseTile tile, M3BaseObject obj = null)
    {
        if (tile.IsLocked)
            return false;

        // An empty fall-through tile defers to the tile below it (gridY+1), and from row MaxY-1
        // onward, with nothing beneath, it answers false. For example, fall-through tiles at y 3
        // and 4 above an empty normal tile at y 5 take the answer of that y 5 tile.
        if (tile.allowObjectFallThrough && tile.scheduledToSpawn == null && tile.currentObject == null)
        {
            return tile.gridY < Match3Grid.Instance.MaxY-1 && TileAllowsObject(Match3Grid.Instance.grid[tile.gridX][tile.gridY+1],obj);
        }
        if (tile.AllowsObjects(obj) && tile.scheduledToSpawn == null && tile.currentObject == null)
            return true;


        return false;

    }
    public static bool CanBeFilledWithObject(M3BaseTile tile, M3BaseObject obj = null)
    {
        M3BaseTile[][] grid = Match3Grid.Instance.grid;
        int x = tile.gridX;
        // The scan runs from the tile itself upward toward row 0, and reaching the top with no
        // blocker means true.
        for (int i = tile.gridY; i >= 0; i--)
        {
            M3BaseTile t = grid[x][i];

            //if allows to fall through dont check beneath     
            if (t is TeleportOut)  //we have exit teleporter
            {
                TeleportIn teleInTile = (t as TeleportOut).GetInTeleport();
                // After the jump to the TeleportIn position, the scan continues from the row above
                // it, because the loop decrements i after this assignment.
                i = teleInTile.gridY;
                x = teleInTile.gridX;
            }
            else if (t.allowObjectFallThrough)
                continue;
            else if (t is SpawnPointTile && tile.AllowsObjects(obj))
            {
                return true;
            }       
            else if (!t.AllowsObjects(obj) || t.IsLocked)
            {
                return false;
            }
        }
        return true;
    }


    static public bool CanBeFilledFromAbove(M3BaseTile tile)
    {
        M3BaseTile[][] grid = Match3Grid.Instance.grid;
        int x = tile.gridX;
        for (int i = tile.gridY; i >= 0; i--)
        {
            M3BaseTile t = grid[x][i];
            //if allows to fall through dont check beneath     
            if (t is TeleportOut)  //we have exit teleporter
            {
                if (t.currentObject != null) //if removing a piece above let it fall here
                    return true;

                TeleportIn teleInTile = (t as TeleportOut).GetInTeleport();
                i = teleInTile.gridY;
                x = teleInTile.gridX;
            }
            else if (t.allowObjectFallThrough)
                continue;

            else if (t != tile && t is BridgeTile)
            {
                // A bridge further up restarts the whole check from that bridge, so the bridge's
                // answer becomes this tile's answer.
                return CanBeFilledFromAbove(t);
            } else if (t is SpawnPointTile && tile.AllowsObjects((t as SpawnPointTile).SpawnPoint.PeekNext()))
            {
                return true;
            }
            //is end
            else if (!t.AllowsObjects() || t.IsLocked)
            {
                return false;
            }
            else if (t.currentObject != null && !tile.AllowsObjects(t.currentObject) && !tile.allowObjectFallThrough)
            {
                return false;
            } else if (t.currentObject != null) //this needs to be on top of the one above
            {
                return true;
            } else if (t.scheduledToSpawn != null && tile.AllowsObjects(t.scheduledToSpawn)) //an object that can come marks the end
            {
                return true;
            }
        }

        return true;
    }
}

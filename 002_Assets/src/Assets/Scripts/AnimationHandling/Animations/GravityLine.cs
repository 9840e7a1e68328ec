/*
 * Animates gravity for one column: a GravityLine claims falling objects from a bottom tile
 * upwards, then moves them down step by step until each settles. The constructor walks upwards and
 * gives every object it claims a GravityEvent. The objects come from the column above, from a
 * diagonal neighbour, from the far side of a teleport, or from a spawn point. Update counts down
 * the start delay, drives the events and lands them. Whenever the lead event at index 0 lands,
 * UpdateLine chains one further step per object and pulls in newly spawned objects. IsTeleport and
 * inTeleports are shared scratch state: tile lookups record teleports into them, and the next
 * event that is built consumes them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each instance is owned by ImpactGravityManager, which calls Update every frame and drops the
/// line once HasFinished is true.
/// </summary>
public class GravityLine
{
    #region Properties
    /// <summary>
    /// Ordered bottom-first: index 0 is the lowest object and leads the line, and only it may step
    /// sideways in UpdateLine.
    /// </summary>
    public List<GravityEvent> TopEvents;
    /// <summary>
    /// Set only when GetBestObjectForFill draws from a spawn point; while it is non-null,
    /// UpdateLine keeps feeding new objects in behind the last event.
    /// </summary>
    public SpawnPoint SpawnPoint;
    public int AddedThisTurn;

    /// <summary>
    /// Pending teleport crossings found by the last lookup; they are attached to the next event
    /// built and then cleared.
    /// </summary>
    public bool IsTeleport;
    private List<TeleportIn> inTeleports = new List<TeleportIn>();

    /// <summary>
    /// Seconds to wait before the events first update; Update subtracts frame time until it is no
    /// longer positive.
    /// </summary>
    public float Delay = -1f;
    #endregion

    #region ConstrucorsSection
    /// <summary>
    /// Walks from bottomTile upwards, claiming one object per tile until no object is available.
    /// Each claimed object is detached from its old tile and bound to its target at once, so later
    /// lookups see the grid as it will be. The event delays step by curAnticipationOffset: with an
    /// offset of 0.1, three objects get delays 0, 0.1 and 0.2.
    /// </summary>
    public GravityLine(M3BaseTile bottomTile, float delay, float curAnticipationOffset)
    {
        List<M3BaseTile> alreadyCheckedTiles = null;
        TopEvents = new List<GravityEvent>();
        Delay = delay;
        float eventDifferenceDelay = 0;
        float secondaryDelay = 0;        
        M3BaseTile currentTile = bottomTile;
        while (currentTile != null)
        {
            // Fall-through tiles hold nothing, so the walk passes straight over them.
            if (currentTile.allowObjectFallThrough)
            {
                currentTile = GetNextTileUpwards(currentTile);
                continue;
            }

            M3BaseObject movingObject = null;
            // A tile that cannot be filled from above may still receive an object that slides in
            // diagonally from the row above it.
            if (!GravityGridFiller.CanBeFilledFromAbove(currentTile))
            {
                // Take an object from the diagonal neighbours of the tile above
                M3BaseTile[][] grid = Match3Grid.Instance.grid;
                int gridX = currentTile.gridX;
                int gridY = currentTile.gridY - 1;
                // For a teleport exit, the row above the paired entrance is the real source row,
                // and the crossing is recorded for the event.
                if (currentTile is TeleportOut)
                {
                    TeleportIn inTel = ((TeleportOut)currentTile).GetInTeleport();
                    gridX = inTel.gridX;
                    gridY = inTel.gridY - 1;
                    IsTeleport = true;
                    inTeleports.Add(inTel);
                }

                // The target is on the top row, so there is no row above to take from.
                if (gridY < 0)
                {
                    break;
                }

                // The left neighbour is preferred. It qualifies only if it is idle, unlocked,
                // allowed to fall, would not fall down its own column anyway (WillFallDown), and
                // accepts the tile below it.
                if (gridX - 1 >= 0 && grid[gridX - 1][gridY].currentObject != null && !grid[gridX - 1][gridY].currentObject.isAnimating &&
                    !WillFallDown(grid[gridX - 1][gridY]) && !grid[gridX - 1][gridY].IsLocked && grid[gridX - 1][gridY].currentObject.allowFalling &&
                    gridY + 1 < grid[gridX - 1].Length && grid[gridX - 1][gridY].currentObject.CanFallToTile(grid[gridX - 1][gridY + 1]))
                { //left side
                    movingObject = grid[gridX - 1][gridY].currentObject;
                }                
                else if (gridX + 1 < grid.Length && grid[gridX + 1][gridY].currentObject != null && !grid[gridX + 1][gridY].currentObject.isAnimating &&
                    !WillFallDown(grid[gridX + 1][gridY]) && !grid[gridX + 1][gridY].IsLocked && grid[gridX + 1][gridY].currentObject.allowFalling &&
                    gridY + 1 < grid[gridX + 1].Length && grid[gridX + 1][gridY].currentObject.CanFallToTile(grid[gridX + 1][gridY + 1]))
                { //right side
                    movingObject = grid[gridX + 1][gridY].currentObject;
                }
            }
            else {
                // Fillable tiles take the first suitable object above them in the column, or a
                // spawned one.
                movingObject = GetBestObjectForFill(currentTile, eventDifferenceDelay + curAnticipationOffset);
            }

            
            // The walk stops for good when nothing is found, or when the object is already owned
            // by another event.
            if (!movingObject || movingObject.CurrenEvent != null)
            {
                ClearTeleports();
                break;
            }

            // If this object cannot enter this tile, the walk moves on to the next tile upwards
            // and tries again from there.
            if (!movingObject.CanFallToTile(currentTile))
            {
                ClearTeleports();
                currentTile = GetNextTileUpwards(currentTile);
                continue;
            }
    
            // In case the moving object is from another column, we have to take it, otherwise it should be set to null when it makes a step.
            if (movingObject.currentTile)
            {
                // The object's old tile is emptied now. Tiles in other columns are remembered so
                // that their emptied columns can be refilled after the walk.
                M3BaseTile movingTile = movingObject.currentTile;
                movingTile.currentObject = null;
                if (movingTile.gridX != currentTile.gridX)
                {
                    if (alreadyCheckedTiles == null)
                    {
                        alreadyCheckedTiles = new List<M3BaseTile>();
                    }
                    alreadyCheckedTiles.Add(movingTile);
                }
            }
            else
            {
                // Objects with no tile come fresh from a spawn point, and each one adds half an
                // offset to the secondary delay: 0.05, 0.10 and so on for an offset of 0.1.
                secondaryDelay += curAnticipationOffset / 2f;
            }

            // Assigning an event
            GravityEvent eEvent = new GravityEvent
            {
                Obj = movingObject,
                Target = Match3Grid.Instance.GetPositionFromTile(currentTile),
                Position = movingObject.transform.position,
                Delay = eventDifferenceDelay,
                SecondaryDelay = secondaryDelay,
                Rotation = UnityEngine.Random.Range(-45f, 45f),
            };

            // Recorded teleports are attached from last to first, and then cleared so that the
            // next tile starts clean.
            if (IsTeleport)
            {
                for (int i = inTeleports.Count - 1; i >= 0; i--)
                {
                    TeleportIn inTel = inTeleports[i];
                    eEvent.SetTeleport(inTel);
                }
                ClearTeleports();
            }
            // Binding the event marks the object as claimed, which the CurrenEvent check above
            // relies on for later lines.
            movingObject.CurrenEvent = eEvent;

            // Difference Delay
            eventDifferenceDelay += curAnticipationOffset;

            // Setting up the tiles and indicating that an event is on the go
            movingObject.currentTile = currentTile;
            currentTile.currentObject = movingObject;
            // Animating objects are skipped by AddImpact, by GetBestObjectForFill and by the
            // neighbour checks, so this keeps other logic off the object while it falls.
            movingObject.isAnimating = true;

            // Adding to queue
            TopEvents.Add(eEvent);

            // Going up
            currentTile = GetNextTileUpwards(currentTile);
        }

        // Only after the walk are the emptied source tiles in other columns given their own line.
        // It starts after this line's last event: with Delay 0.05, three events and an offset of
        // 0.1, the delay is 0.05 + 0.3 + 0.1 = 0.45.
        if (alreadyCheckedTiles != null)
        {
            foreach (M3BaseTile tile in alreadyCheckedTiles)
            {
                if (!tile.currentObject) // This means that this was lastly taken from another tile and needs to continue a line there
                {
                    // Creating a line here can recurse, because that constructor may itself start
                    // further lines.
                    ImpactGravityManager.Instance.SetNewGravityLine(tile, Delay + eventDifferenceDelay + curAnticipationOffset);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Drops any recorded crossings so that they cannot attach to an unrelated event.
    /// </summary>
    private void ClearTeleports()
    {
        IsTeleport = false;
        inTeleports.Clear();
    }

    /// <summary>
    /// Returns the tile one row up, or the row above the paired entrance for a teleport exit, that
    /// accepts an object. A blocking tile falls back to its upper-left and then its upper-right
    /// neighbour, and a fall-through tile is passed over recursively. It returns null above the top
    /// row or when no tile qualifies.
    /// </summary>
    private M3BaseTile GetNextTileUpwards(M3BaseTile tile)
    {
        M3BaseTile[][] grid = Match3Grid.Instance.grid;
        int gridX = tile.gridX;
        int gridY = tile.gridY - 1;
        if (tile is TeleportOut)
        {
            TeleportOut tOut = tile as TeleportOut;
            gridX = tOut.GetInTeleport().gridX;
            gridY = tOut.GetInTeleport().gridY - 1;
        }

        if (gridY < 0)
        {
            return null;
        }

        // Passing null asks only whether the tile can hold objects in general.
        if (GravityGridFiller.TileAllowsObject(grid[gridX][gridY], null))
        {
            return grid[gridX][gridY];
        }
        else
        {
            if (!grid[gridX][gridY].allowObjectFallThrough)
            {
                if (gridX - 1 >= 0 && GravityGridFiller.TileAllowsObject(grid[gridX - 1][gridY], null))
                {
                    return grid[gridX - 1][gridY];
                }
                else if (gridX + 1 < grid.Length && GravityGridFiller.TileAllowsObject(grid[gridX + 1][gridY], null))
                {
                    return grid[gridX + 1][gridY];
                }
            }
            else
            {
                // Fall-through tiles are skipped by continuing the climb from them.
                return GetNextTileUpwards(grid[gridX][gridY]);
            }
        }
        return null;
    }

    /// <summary>
    /// Scans from the target tile itself up to row 0 of the same column, returning the first object
    /// that may fall into the target. It returns null when a blocker is hit, or when a spawn point
    /// cannot supply a suitable object. Each spawn point and teleport it meets also sets the line's
    /// SpawnPoint or its teleport state.
    /// </summary>
    private M3BaseObject GetBestObjectForFill(M3BaseTile targetTile, float curEventDelay)
    { // for Columns that need fill
        int targetX = targetTile.gridX;
        int targetY = targetTile.gridY;
        M3BaseTile[][] grid = Match3Grid.Instance.grid;

        for (int currentY = targetY; currentY >= 0; currentY--)
        {
            M3BaseTile currentTile = grid[targetX][currentY];
            // A spawn tile ends the scan. The queued object is checked with PeekNext and only
            // taken with GetNext once the target accepts it, so a rejected object stays queued.
            if (currentTile is SpawnPointTile)
            {
                this.SpawnPoint = ((SpawnPointTile)currentTile).SpawnPoint;
                M3BaseObject objToFall = this.SpawnPoint.PeekNext();
                if (targetTile.AllowsObjects(objToFall) && GravityGridFiller.CanBeFilledWithObject(targetTile, objToFall))
                {
                    return this.SpawnPoint.GetNext();
                }
                return null;
            }

            // An empty teleport exit continues the scan above its paired entrance, in another
            // column, by recursing.
            if (currentTile.currentObject == null && currentTile is TeleportOut)
            {
                TeleportOut outTel = currentTile as TeleportOut;
                IsTeleport = true;
                TeleportIn inTel = outTel.GetInTeleport();
                inTeleports.Add(inTel);
                if (inTel.gridY - 1 < 0)
                {
                    return null;
                }
                M3BaseTile tileInUpInTel = grid[inTel.gridX][inTel.gridY - 1];
                return GetBestObjectForFill(tileInUpInTel, curEventDelay);
            }            

            // Breaks when spawn point is reached or there is no more space for gravitation.
            if (currentY == 0 )
            {
                // On the top row, an empty or locked tile means the column is fed by its spawn
                // point. That spawn point is looked up by column index, since the manager keeps
                // one per column.
                if (!currentTile.currentObject || currentTile.IsLocked)
                {
                    if (targetX < ImpactGravityManager.Instance.SpawnPoints.Count)
                    {
                        this.SpawnPoint = ImpactGravityManager.Instance.SpawnPoints[targetX];
                        M3BaseObject objToFall = this.SpawnPoint.PeekNext();
                        if (targetTile.AllowsObjects(objToFall) && GravityGridFiller.CanBeFilledWithObject(targetTile, objToFall))
                        {
                            return this.SpawnPoint.GetNext();
                        }
                        return null;
                    }
                }
            }

            // Tiles that let objects fall through are skipped
            if (currentTile.allowObjectFallThrough)
            {
                continue;
            }

            // A tile that rejects objects or is locked blocks everything above it.
            if (!currentTile.AllowsObjects() || currentTile.IsLocked)
            {
                break;
            }

            // An object that is already moving, or that is not allowed to fall, also blocks the
            // scan.
            if (currentTile.currentObject != null && currentTile.currentObject.isAnimating)
            {
                break;
            }

            if (currentTile.currentObject != null && !currentTile.currentObject.allowFalling)
            {
                break;
            }

            // The scan starts at the target, so an object already in the target tile can be
            // returned when the target accepts it.
            if (currentTile.currentObject != null && targetTile.AllowsObjects(currentTile.currentObject))
            {
                return currentTile.currentObject;
            }

            // A pending spawn that the target could take means the column above is already spoken
            // for.
            if (currentTile.currentObject == null && currentTile.scheduledToSpawn != null && targetTile.AllowsObjects(currentTile.scheduledToSpawn))
            { // Ok so we reach a tile that is scheduled and we can't schedule the target tile, so no need to check further
                break;
            }
        }
        return null;
    }
   
    /// <summary>
    /// Drives the line once per frame. Events whose object has been destroyed are dropped first, so
    /// that the remaining events only work on live objects. Further steps are chained only when the
    /// lead event has landed.
    /// </summary>
    public void Update()
    {
        if (HasFinished())
        {
            return;
        }

        // While Delay is positive, the events do not move at all.
        if (Delay > 0)
        {
            Delay -= Time.deltaTime;
            return;
        }

        TopEvents.RemoveAll(gEvent => !gEvent.Obj);

        foreach (GravityEvent gEvent in TopEvents)
        {
            gEvent.Update(false);
            if (gEvent.HasLanded())
            {
                Land(gEvent);
            }
        }

        // TopEvents can become empty when a landing removes entries, hence the second HasFinished
        // check before index 0 is read.
        if (!HasFinished() && TopEvents[0].HasLanded())
        {
            UpdateLine();
        }
    }

    /// <summary>
    /// Gives landing feedback and sends a shock wave down through the tiles below the landing
    /// object. Strength is InverseLerp(0, 30, FallSpeed) * 0.75: a fall speed of 15 gives 0.375.
    /// </summary>
    private void Land(GravityEvent fallingEvent)
    {
        if (fallingEvent.Obj && fallingEvent.Obj.currentTile)
        {
            fallingEvent.Obj.PlayLandingSound();
            fallingEvent.Obj.GraphicsAnimation(CandyAnimator.AnimationType.Landing);
            fallingEvent.Obj.LastMoved = Time.time;

            // Speeds of 30 and above give the full strength of 1, and anything at or below 0 gives
            // none.
            float dynamicStrength = Mathf.InverseLerp(0, 30f, fallingEvent.FallSpeed);
            int containedX = fallingEvent.Obj.currentTile.gridX;
            int containedY = fallingEvent.Obj.currentTile.gridY;
            M3BaseTile[][] grid = Match3Grid.Instance.grid;

            float delay = 0;
            float strength = dynamicStrength * 0.75f;
            // This is cleared before AddImpact, because AddImpact ignores objects that are
            // animating.
            fallingEvent.Obj.isAnimating = false;
            ImpactGravityManager.Instance.AddImpact(grid[containedX][containedY], fallingEvent.GetDirection() * strength);

            // Up to three tiles below are nudged downwards. The first gets the same strength and
            // each later one 40% of the one before (0.375, 0.375, 0.15, 0.06), each delayed a
            // further CurFollowThroughOffset. The wave stops at the grid edge or at a tile that
            // rejects objects.
            for (int i = 1; i < 4; i++)
            {
                if (containedY + i >= grid[containedX].Length || !grid[containedX][containedY + i].AllowsObjects())
                {
                    break;
                }
                ImpactGravityManager.Instance.AddImpact(grid[containedX][containedY + i], -Vector3.up * strength, delay, waves: 7, animate: i == 1);
                delay += ImpactGravityManager.Instance.CurFollowThroughOffset;
                strength *= 0.4f;
            }
        }
    }

    /// <summary>
    /// Advances every idle object in the line by one step down. It works from a snapshot, because
    /// events are replaced or removed while it runs. When the lead has nowhere left to go, that
    /// object settles and leaves the line; then a spawned object is added behind the last event if
    /// the spawn tile has room.
    /// </summary>
    public void UpdateLine()
    {
        if (HasFinished())
        {
            return;
        }

        Match3Grid grid = Match3Grid.Instance;

        bool nullEventUp = false;

        GravityEvent[] iterationQueue = TopEvents.ToArray();
        for (int i = 0; i < iterationQueue.Length; i++)
        {
            GravityEvent eEvent = iterationQueue[i]; 
            if (!eEvent.Obj || !eEvent.Obj.currentTile)
            {
                continue;
            }

            if (eEvent.Obj.isAnimating)
            {
                continue;
            }

            int initialObjX = eEvent.Obj.currentTile.gridX;
            M3BaseTile nextTile = GetNextAvailableDown(eEvent.Obj.currentTile);
            // Only the lead event may move into another column. Followers that would do so wait,
            // and the crossings the lookup just recorded are discarded.
            if (nextTile && nextTile.gridX != initialObjX && i != 0)
            {
                ClearTeleports();
                continue;
            }

            if (nextTile)
            {
                // Double check for collision before doing a new event
                if (!eEvent.Obj.CanFallToTile(nextTile))
                {
                    // Failing the collision check settles the object where it is and removes its
                    // event from the line.
                    eEvent.Obj.isAnimating = false;
                    eEvent.Obj.CurrenEvent = null;
                    Match3Grid.Instance.AssignTile(eEvent.Obj.currentTile, eEvent.Obj, AssignAction.GRAVITY, 0.5f);
                    TopEvents.Remove(eEvent);
                    continue;
                }

                // Getting starting position and calculating directions
                Vector3 endPos = grid.GetPositionFromTile(nextTile);

                // Assigning an event
                GravityEvent copyEvent = new GravityEvent
                {
                    Obj = eEvent.Obj,
                    Target = endPos,
                    QueuedGravityEvent = eEvent,
                    Position = eEvent.Target,
                    Delay = eEvent.Delay,
                    SecondaryDelay = eEvent.SecondaryDelay,
                    FallSpeed = eEvent.FallSpeed,
                    Rotation = eEvent.Rotation
                };

                // The continuation starts at the old target and keeps the timing, speed and
                // rotation. It links back to the old event through QueuedGravityEvent and takes
                // that event's place at the same index, so the line order is preserved.
                copyEvent.Obj.CurrenEvent = copyEvent;
                copyEvent.Obj.isAnimating = true;

                // Setting up the tiles and indicating that an event is on the go
                copyEvent.Obj.currentTile.currentObject = null;
                copyEvent.Obj.currentTile = nextTile;
                copyEvent.Obj.currentTile.currentObject = copyEvent.Obj;

                // Adding to queue
                eEvent.Teleports.Clear();
                if (IsTeleport)
                {
                    foreach (TeleportIn inTel in inTeleports)
                    {
                        copyEvent.SetTeleport(inTel);
                    }
                    ClearTeleports();
                }
                // IndexOf is used because earlier removals in this pass can shift positions
                // relative to the snapshot.
                TopEvents[TopEvents.IndexOf(eEvent)] = copyEvent;
            }
            else if (i == 0)
            {
                // Only the lead having no next tile ends the line's front; a follower with no next
                // tile just waits.
                nullEventUp = true;
            }
        }

      

        // The settled lead is handed back to the grid with the GRAVITY action, and the next event
        // becomes the lead.
        if (nullEventUp)
        {
            M3BaseObject m = TopEvents[0].Obj;
            m.isAnimating = false;
            m.CurrenEvent = null;
            Match3Grid.Instance.AssignTile(m.currentTile, m, AssignAction.GRAVITY, 0.5f);
            TopEvents.RemoveAt(0);
        }

        // New spawns are added only while the line still has events, so a finished line does not
        // restart itself.
        if (SpawnPoint != null && SpawnPoint.CanSpawn() && TopEvents.Count > 0 )
        {
            // Adding spawn object
            M3BaseObject obj = SpawnPoint.GetNext();
            // The spawned object is bound to the lowest reachable tile below the spawn point's
            // first tile. If nothing lies below, it is bound to the first tile itself.
            M3BaseTile spawnTile = SpawnPoint.FirstTile();
            M3BaseTile nextTile = GetNextAvailableDown(spawnTile) ?? spawnTile;
            obj.currentTile = nextTile;
            nextTile.currentObject = obj;
            // The new event copies the last event's Delay, adds half an anticipation offset to its
            // secondary delay, and starts at a fall speed of last.FallSpeed * last.SecondaryDelay
            // / FallSpeedIncreaseRate. For example, 20 * 0.1 / 50 = 0.04.
            Vector3 endPos = grid.GetPositionFromTile(nextTile);

            // Assigning an event
            GravityEvent eEvent = new GravityEvent
            {
                Obj = obj,
                Position = obj.transform.position,
                Delay = TopEvents[TopEvents.Count - 1].Delay,
                Target = endPos,
                SecondaryDelay = TopEvents[TopEvents.Count - 1].SecondaryDelay + ImpactGravityManager.Instance.CurAnticipationOffset / 2f,
                FallSpeed = (TopEvents[TopEvents.Count - 1].FallSpeed * TopEvents[TopEvents.Count - 1].SecondaryDelay) / GravityEvent.FallSpeedIncreaseRate,
                Rotation = UnityEngine.Random.Range(-45f, 45f),
            };

            if (IsTeleport)
            {
                foreach (TeleportIn inTel in inTeleports)
                {
                    eEvent.SetTeleport(inTel);
                }
                ClearTeleports();
            }
            obj.CurrenEvent = eEvent;

            TopEvents.Add(eEvent);
        }
    }

    /// <summary>
    /// Tells whether the object on this tile will drop within its own column. It scans down from
    /// the tile itself: it is true at the first empty tile, and false at a locked tile, at a tile
    /// that rejects the object, or at the bottom. Spawn tiles always count as falling.
    /// </summary>
    public static bool WillFallDown(M3BaseTile tile)
    {
        if (tile is SpawnPointTile)
        {
            return true;
        }

        M3BaseTile[][] grid = Match3Grid.Instance.grid;

        // The first column's length is used as the height of every column.
        for (int currentY = tile.gridY; currentY < grid[0].Length; currentY++)
        {
            M3BaseTile currentTile = grid[tile.gridX][currentY];

            if (currentTile.allowObjectFallThrough)
            {
                continue;
            }

            if (!currentTile.AllowsObjects(tile.currentObject) || currentTile.IsLocked)
            {
                return false;
            }

            if (currentTile.currentObject == null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Finds where an object on this tile can move to. It first follows the tile straight down,
    /// going through teleport entrances to their exits, and keeps the lowest accepting tile. If
    /// nothing lies straight below, it tries the diagonals below. Crossings are recorded in the
    /// shared teleport state for UpdateLine to attach.
    /// </summary>
    private M3BaseTile GetNextAvailableDown(M3BaseTile tile)
    {
        if (!tile)
        {
            return null;
        }

        M3BaseTile[][] grid = Match3Grid.Instance.grid;
        
        int gridX = tile.gridX;
        int gridY = tile.gridY + 1;
        M3BaseTile nextTile = null;

        // After a teleport the loop carries on below the exit's row, in the exit's column.
        for (; gridY < grid[0].Length; gridY++)
        {
            M3BaseTile curTile = grid[gridX][gridY];
            bool isTeleport = false;
            if (curTile is TeleportIn)
            {
                TeleportIn inTel = curTile as TeleportIn;
                IsTeleport = true;
                inTeleports.Add(inTel);
                M3BaseTile outTile = inTel.GetOutPosition();
                gridX = outTile.gridX;
                gridY = outTile.gridY;
                curTile = outTile;
                isTeleport = true;
            }

            if (GravityGridFiller.TileAllowsObject(curTile, tile.currentObject))
            {
                nextTile = curTile;
            }
            else
            {
                // A teleport that leads to a blocked exit is not taken, so its recorded crossing
                // is removed again.
                if (isTeleport)
                {
                    if (inTeleports.Count == 1)
                    {
                        IsTeleport = false;
                    }
                    inTeleports.RemoveAt(inTeleports.Count - 1);
                }
                break;
            }
        }

        // The diagonal fallback only looks one row below the original tile. Teleport entrances to
        // the right and then the left are tried first, then plain tiles to the right and then the
        // left.
        gridY = tile.gridY + 1;
        if (gridY < grid[0].Length && nextTile == null)
        { // If we hit a wall, we look at its sides.
            int gridXPlus = gridX + 1;
            int gridXMinus = gridX - 1;
            if (gridXPlus < grid.Length && grid[gridXPlus][gridY] is TeleportIn && GravityGridFiller.TileAllowsObject(((TeleportIn)grid[gridXPlus][gridY]).GetOutPosition(), tile.currentObject))
            {
                TeleportIn inTel = (TeleportIn)grid[gridXPlus][gridY];
                nextTile = inTel.GetOutPosition();
                IsTeleport = true;
                inTeleports.Add(inTel);
            }
            else if (gridXMinus >= 0 && grid[gridXMinus][gridY] is TeleportIn && GravityGridFiller.TileAllowsObject(((TeleportIn)grid[gridXMinus][gridY]).GetOutPosition(), tile.currentObject))
            {
                TeleportIn inTel = (TeleportIn)grid[gridXMinus][gridY];
                nextTile = inTel.GetOutPosition();
                IsTeleport = true;
                inTeleports.Add(inTel);
            }
            else if (gridXPlus < grid.Length && GravityGridFiller.TileAllowsObject(grid[gridXPlus][gridY], tile.currentObject))
            {
                nextTile = grid[gridXPlus][gridY];
                ClearTeleports();
            }
            else if (gridXMinus >= 0 && GravityGridFiller.TileAllowsObject(grid[gridXMinus][gridY], tile.currentObject))
            {
                nextTile = grid[gridXMinus][gridY];
                ClearTeleports();
            }

            // A diagonal target that can be filled from above is left to its own column, so it is
            // discarded.
            if (nextTile && GravityGridFiller.CanBeFilledFromAbove(nextTile))
            {
                nextTile = null;
                ClearTeleports();
            }

            // This divides TELEPORTS from BLOCKER BOULDERS and other similar things
            if (!IsTeleport && nextTile && grid[tile.gridX][tile.gridY + 1] is TeleportIn)
            {             
                // If the object slides sideways while the tile straight below is a teleport
                // entrance, that entrance is still recorded for the event.
                TeleportIn inTel = grid[tile.gridX][tile.gridY + 1] as TeleportIn;
                IsTeleport = true;
                inTeleports.Add(inTel);
            }
        }

        return nextTile;
    }

    /// <summary>
    /// The line is done once no events remain; the manager then removes it.
    /// </summary>
    public bool HasFinished()
    {
        return TopEvents.Count < 1;
    }
}

/*
 * One grid cell that knows its coordinates, the object it holds, an object waiting to spawn into
 * it and an optional tile underneath it. Hits and matches go through the tile, which notifies its
 * neighbours through OnNeighbourHit and then destructs or matches its object. Static helpers build
 * tiles from prefabs under Resources/tiles/ and place underlying tiles half a unit behind the grid
 * position.
 */
using System.Collections.Generic;
using UnityEngine;


public class M3BaseTile : MonoBehaviour
{
    public const string tileLocation = "tiles/";

    public int gridX;

    public int gridY;

    public bool ForceNoBorder;

    public bool IsUnderlying;

    public M3BaseObject _currentObject;
    M3BaseObject _scheduledToSpawn;
    public M3BaseObject currentObject { get { return _currentObject; } set { _currentObject = value; } }

    public M3BaseObject scheduledToSpawn
    {
        get { return _scheduledToSpawn; }
        set
        {
            // Only one pending object at a time: assigning over a pending one trips the assert
            // unless the new value is null. A non-null value is moved to this tile's world
            // position.
            SweetDebug.Assert(_scheduledToSpawn == null || value == null, string.Empty);

            if (value != null)
            {
                value.transform.position = Match3Grid.Instance.GetPositionFromTile(this);
            }

            _scheduledToSpawn = value;
        }
    }


    public virtual bool IsLocked { get; set; }

    public bool allowObjects;
    public bool allowObjectFallThrough;

    public bool isDestructable;

    public M3BaseTile UnderlyingTile;

    #region public

    public virtual bool AllowObjectFallThrough(M3BaseObject m3Object)
    {
        return allowObjectFallThrough;
    }

    public virtual bool AllowsObjects()
    {
        return allowObjects;
    }

    /// <summary>
    /// Falls back to the parameterless check, so overriding that one changes both.
    /// </summary>
    public virtual bool AllowsObjects(M3BaseObject obj)
    {
        return AllowsObjects();
    }

    public bool AllowSwitch(DragDirection dragDirection)
    {
        // A switch needs an unlocked tile that allows objects and holds an object accepting the
        // drag direction.
        if (!AllowsObjects() || IsLocked || currentObject == null || !currentObject.AllowSwipe(dragDirection)) return false;


        return true;
    }

    public virtual void SetGridPosition(int x, int y)
    {
        gridX = x;
        gridY = y;
    }

    public virtual void Update()
    {

    }

    public virtual M3BaseObject OnHit(M3Color hitByColor, float scoreModifier = 1)
    {
        // An empty tile returns null without notifying neighbours; null neighbour entries are
        // skipped.
        if (currentObject)
        {
            List<M3BaseTile> neighbours = Match3Grid.Instance.grid.GetNeighbours(this);

            foreach (M3BaseTile neighbour in neighbours)
            {
                if (neighbour != null) neighbour.OnNeighbourHit(hitByColor);
            }

            return currentObject.Destruct(hitByColor, scoreModifier);
        }

        return null;
    }

    public virtual M3BaseObject OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
    {
        // Unlike OnHit, neighbours are notified even when the tile is empty, always with NONE.
        List<M3BaseTile> neighbours = Match3Grid.Instance.grid.GetNeighbours(this);
        foreach (M3BaseTile neighbour in neighbours)
        {
            if (neighbour != null) neighbour.OnNeighbourHit(M3Color.NONE);
        }

        if (currentObject)
            return currentObject.OnMatched(lastDirection, matches);

        return null;
    }

    public virtual void OnNeighbourHit(M3Color hitByColor)
    {

    }

    public virtual void OnMouseUpAsButton()
    {
        // Clicks are ignored on empty tiles and while the grid is busy; MakeMove runs before the
        // object's Click.
        if (currentObject == null)
        {
            return;
        }

        if (Match3Grid.Instance.GridActive())
        {
            return;
        }

        if (currentObject.allowClick)
        {
            Match3Grid.Instance.MakeMove();
            currentObject.Click();
        }
    }

    public static M3BaseTile CreateTile(SpawnInfo t)
    {
        // Only t.prefab is read: "bridge" loads tiles/bridge.
        GameObject tile = (GameObject)Instantiate(Resources.Load(tileLocation + t.prefab), Vector3.zero, Quaternion.identity);
        M3BaseTile baseTile = tile.GetComponent<M3BaseTile>();
        return baseTile;
    }

    public static M3BaseTile CreateStandard(int x, int y)
    {
        string prefab = Match3Grid.Instance.currentGameMode.StandardTilePrefab;
        SpawnInfo si = new SpawnInfo()
        {
            prefab = prefab,
            x = x,
            y = y,
        };

        return CreateTile(si);
    }

    public static void PlaceUnderlying(M3BaseTile underlying, int x, int y)
    {
        underlying.SetGridPosition(x, y);
        underlying.transform.parent = Match3Grid.Instance.tilesContainer.transform;
        // Underlying tiles sit 0.5 along +z from their grid position and are flagged IsUnderlying.
        underlying.transform.localPosition = Match3Grid.Instance.GetPositionFromGrid(x, y) + new Vector3(0, 0, 0.5f);
        underlying.IsUnderlying = true;
    }

    public virtual void ObjectAssignedToTile(M3BaseObject obj)
    {
    }

    #endregion

}

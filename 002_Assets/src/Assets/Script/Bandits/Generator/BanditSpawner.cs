/*
 * A grid tile that queues a bandit for itself. It keeps a standard tile underneath it. SpawnBandit
 * stores a generated bandit in scheduledToSpawn and ends the object currently on the tile.
 */
using UnityEngine;

public class BanditSpawner : M3BaseTile
{
    public void Start()
    {
        var bm = BanditManager.Instance;
    }

    public override void SetGridPosition(int x, int y)
    {
        // Created only once, so repeated SetGridPosition calls reuse the same underlying tile.
        if (UnderlyingTile == null)
        {
            UnderlyingTile = CreateStandard(x, y);
            PlaceUnderlying(UnderlyingTile, x, y);
        }

        base.SetGridPosition(x, y);
    }

    /// <summary>
    /// Spawning is allowed when nothing is queued and the tile is either empty or holds a
    /// non-bandit object with no special type.
    /// </summary>
    public bool CanSpawn { get { return (scheduledToSpawn == null && (currentObject == null || (!(currentObject is Bandit) && currentObject.SpecialObject == SpecialObjectType.NONE))); } }

    public void SpawnBandit(M3ObjectGenerator generator)
    {
        var newObject = generator.GetObject("Bandit");
        var bandit = newObject as Bandit;
        // An empty tile draws a new colour from the generator; otherwise the bandit takes the
        // colour of the object it replaces.
        if (currentObject == null)
        {
            bandit.color = generator.GetNext();
        }
        else
        {
            bandit.color = currentObject.color;
        }
        scheduledToSpawn = newObject;
        if (_currentObject != null)
            _currentObject.DestructionFinished();
    }
}

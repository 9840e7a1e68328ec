using UnityEngine;

/// <summary>
/// Object that raises the score of the surrounding objects when clicked
/// </summary>
public class IncreaseScore : M3BaseObject
{
    private bool hasBeenClicked;
    private bool firstAssign = true;

    /// <summary>
    /// Is the object a combo object. Combo object is a special object that need two swaps
    /// to get triggered.
    /// </summary>
    public override bool IsComboObject() { return true; }

    /// <summary>
    /// Specific type of the object
    /// </summary>
    public override SpecialObjectType SpecialObject { get { return SpecialObjectType.INCREASESCORE; } }

    /// <summary>
    /// Unity3d Start method
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// Resets the object
    /// </summary>
    public void Reset()
    {
        color = M3Color.NONE;
    }

    /// <summary>
    /// unity3d
    /// </summary>
	public override void AssignedToTile() { if (firstAssign) { firstAssign = false; SpawnObject(); } }

    /// <summary>
    /// Is triggerd when the object is clicked by mouse
    /// </summary>
    public override void Click(M3BaseObject ignoreObject = null)
    {
        //Only click once
        if (hasBeenClicked) return;
        // Set first so any further call returns at once.
        hasBeenClicked = true;

        int count = 0;
        // Groups are taken outward from the origin. Group n gets force 8/n and delay (n-1)*0.1 s:
        // 8 at 0 s, 4 at 0.1 s, about 2.67 at 0.2 s.
        foreach (var tiles in Match3Grid.Instance.grid.GetSurroundingTiles(currentTile, 3).GetFromOrigin(currentTile))
        {
            count++;
            float force = 4.0f / count * 2;
            float delay = (count - 1) * 0.1f;
            foreach (var tile in tiles) ImpactGravityManager.Instance.AddImpact(tile, transform.position, delay, force, 4);

        }

        //Raise the score of the closest tiles
        foreach (M3BaseTile t in Match3Grid.Instance.grid.GetSurroundingTiles(currentTile, 1))
        {
            // Only radius-1 neighbours gain a point. Empty tiles and ignoreObject are skipped.
            if (t.currentObject == null) continue; //Nothing to score
            if (ignoreObject != null && t.currentObject == ignoreObject) continue; //Ignore the ignored object
            t.currentObject.score += 1;
        }

        currentTile.OnHit(color, 1);

        // ignoreObject is not passed on to the base.
        base.Click(null);
    }
}

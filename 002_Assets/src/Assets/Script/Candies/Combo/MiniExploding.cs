/*
 * A combo candy that blasts its tile's neighbours on the first Destruct and returns itself, so it
 * stays on the board. Only a second Destruct call, with isExploding set, runs the base
 * destruction. Unlike the larger blasts, it counts no combo trigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniExploding : ColorSwitchableObject
{
    public M3AnimationTrigger ActivatedAnimation;

    public override bool IsComboObject()
    { return true; }

    public override SpecialObjectType SpecialObject { get { return SpecialObjectType.EXPLODING; } }


    private bool isExploding;

    private bool firstAssign = true;

    private void Start()
    {
        SetColor(color);
    }

	public override void AssignedToTile() { if (firstAssign) { firstAssign = false; SpawnObject(); } }

    public override M3BaseObject Destruct(M3Color hitByColor, float scoreModifier)
    {
        if (thisisdestroyed) return null;

        if (isExploding)
        {
            Debug.Log("destroy exploding");
            return base.Destruct(hitByColor, scoreModifier);
        }
        gotMatched = true;
        isExploding = true;
        Blast();
        // Returning this instead of the base result keeps the object alive after its first hit.
        return this;
    }

    /// <summary>
    /// Destroy the tile tiles.
    /// </summary>
    public void Blast()
    {
        List<M3BaseTile> matches = Match3Grid.Instance.grid.GetNeighbours(currentTile);

        DestructionHelper.BlastTiles(this, matches, ignoreObj: null, scorable: true);
    }
}

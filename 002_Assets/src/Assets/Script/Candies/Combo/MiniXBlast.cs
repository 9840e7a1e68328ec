/*
 * A combo candy that, on its first Destruct, blasts the tiles diagonal to it and returns itself,
 * so it stays on the board. A later Destruct call, with isBlasting set, runs the base destruction.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniXBlast : ColorSwitchableObject
{
    public override bool IsComboObject() { return true; }
    public override SpecialObjectType SpecialObject { get { return SpecialObjectType.EXPLODING; } }


    private bool isBlasting;

    public void Start()
    {
        SetColor(color);
    }

    private bool firstAssign = true;

	public override void AssignedToTile() { if (firstAssign) { firstAssign = false; SpawnObject(); } }

    public override M3BaseObject Destruct(M3Color hitByColor, float scoreModifier)
    {

        if (thisisdestroyed) return null;

        if (isBlasting)
        {
            return base.Destruct(hitByColor, scoreModifier);
        }

        gotMatched = true;
        isBlasting = true;

        Blast();

        return this;
    }

    /// <summary>
    /// Destroy the surrounding diagonal tiles.
    /// </summary>
    public void Blast()
    {
        List<M3BaseTile> matches = Match3Grid.Instance.grid.GetSurroundingDiagonals(currentTile.gridX, currentTile.gridY);

        var go = CFX_SpawnSystem.GetNextObject("BlastPlus");
        go.transform.position = transform.position + Vector3.back * 5;
        // The BlastPlus effect is turned 45 degrees about z, so its plus shape lines up with the
        // diagonals being blasted; it is placed 5 units along -z.
        go.transform.localEulerAngles = Vector3.forward * 45;

        DestructionHelper.BlastTiles(this, matches, ignoreObj: null, scorable: true);
    }
}

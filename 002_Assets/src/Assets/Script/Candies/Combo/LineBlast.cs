/*
 * A striped combo candy that clears its whole row when clearX is true, reported as HORIZONTAL, or
 * its column when clearX is false, reported as VERTICAL. The first Destruct counts a combo, sets
 * isBlasting and blasts the line before the base destruction. Later Destruct calls go straight to
 * the base, so a blast that reaches this candy again does not start a second one.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// LineBlast is the combo that happen when two colors are merged.
/// 
/// LineBlast stripes a column or line
/// </summary>
public class LineBlast : ColorSwitchableObject
{
    private bool hasBeenClicked;
    private bool isBlasting;

    public bool clearX = true;

    public override bool IsComboObject() { return true; }
    public override SpecialObjectType SpecialObject
    {
        get
        {
            if (!clearX) return SpecialObjectType.VERTICAL;
            return SpecialObjectType.HORIZONTAL;
        }
    }

    private bool firstAssign = true;

    public void Reset()
    {
        color = M3Color.NONE;
    }

    void Start()
    {
        SetColor(color);
    }

	public override void AssignedToTile() { if (firstAssign) { firstAssign = false; SpawnObject(); } }

    /// <summary>
    /// ignoreObject is dropped, and the base Click always receives null.
    /// </summary>
    public override void Click(M3BaseObject ignoreObject = null)
    {
        base.Click(null);
    }

    public override M3BaseObject Destruct(M3Color hitByColor, float scoreModifier)
    {
        if (thisisdestroyed) return null;
        if (isBlasting) return base.Destruct(hitByColor, scoreModifier);

        ScoreManager.Instance.ComboCandyTriggered();
        gotMatched = true;
        isBlasting = true;
        Blast(currentTile.gridX, currentTile.gridY, null);

        return base.Destruct(hitByColor, scoreModifier);
    }

    /// <summary>
    /// Destroy the line.
    /// </summary>
    public void Blast(int gridX, int gridY, M3BaseObject ignoreObj)
    {
        // Both getters take the fixed coordinate first: a row is looked up by gridY, and a column
        // by gridX.
        List<M3BaseTile> matches = (clearX) ? Match3Grid.Instance.grid.GetXTiles(gridY, gridX) : Match3Grid.Instance.grid.GetYTiles(gridX, gridY);
        DestructionHelper.BlastTiles(this, matches, ignoreObj: ignoreObj, scorable: true);

        List<Vector3> lines = (clearX) ? new List<Vector3>() { Vector3.right, -Vector3.right } : new List<Vector3>() { Vector3.up, -Vector3.up };
        EffectsHelper.VisualLineBlast(transform.position, lines);

        ComboHelper.PlayComboSound("ingame_striped", transform.position);
    }
}

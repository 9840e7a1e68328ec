/*
 * A combo candy that clears the full diagonal lines through its tile. The first Destruct counts a
 * combo and sets isBlasting. It then plays the x-candy sound, draws four diagonal line effects,
 * blasts the diagonal tiles and hides the graphics, and it runs the base destruction in the same
 * call. Any later Destruct goes straight to the base.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// XBlast is the combo that happen when three colors are merged.
/// 
/// XBlast destroys a X shape around first match or combo that it hits
/// </summary>
public class XBlast : ColorSwitchableObject
{
    public override bool IsComboObject() { return true; }
    public override SpecialObjectType SpecialObject { get { return SpecialObjectType.EXPLODING; } }


    private bool isBlasting;


    private bool firstAssign = true;

    private void Start()
    {
        SetColor(color);
    }

	public override void AssignedToTile() { if (firstAssign) { firstAssign = false; SpawnObject(); } }

    public override M3BaseObject Destruct(M3Color hitByColor, float scoreModifier)
    {
        if (thisisdestroyed) return null;

        if (isBlasting) return base.Destruct(hitByColor, scoreModifier);

        ScoreManager.Instance.ComboCandyTriggered();
        gotMatched = true;
        isBlasting = true;
        Blast();

        return base.Destruct(hitByColor, scoreModifier);
    }

    private void Blast()
    {
        ComboHelper.PlayComboSound("ingame_x-candy", transform.position);

        List<M3BaseTile> matches = Match3Grid.Instance.grid.GetDiagonals(currentTile.gridX, currentTile.gridY);

        // Each vector points toward one corner, (±0.5, ±0.5), giving the four diagonal directions
        // of the effect.
        List<Vector3> ps = new List<Vector3>() { new Vector2(+0.5f, +0.5f), new Vector2(-0.5f, +0.5f), new Vector2(+0.5f, -0.5f), new Vector2(-0.5f, -0.5f) };
        EffectsHelper.VisualLineBlast(transform.position, ps);
        DestructionHelper.BlastTiles(this, matches, ignoreObj: null, scorable: true);

        graphics.SetActive(false);
    }
}

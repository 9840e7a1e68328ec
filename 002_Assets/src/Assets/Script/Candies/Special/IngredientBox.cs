using UnityEngine;
using Assets.Scripts.Mechanics;

/// <summary>
/// Ingredient is the "thank you box" that a customer leaves when buying a cupcake.
/// </summary>
public class IngredientBox : ColorSwitchableObject
{
    private bool isCollected;

    /// <summary>
    /// Unity Start method
    /// </summary>
    void Start()
    {
        SetColor(color);
    }

    /// <summary>
    /// Destructs the ingredient box. Ingredients should not be destructed by regular color match.
    /// </summary>
    /// <param name="hitByColor">Projectile color that destructs the object</param>
    /// <returns></returns>
    public override M3BaseObject Destruct(M3Color hitByColor, float scoreModifier)
    {
        if (thisisdestroyed) return null;

        CBAudioManager.Instance.PlaySound("ingame_candybag", transform.position, 0, 0.5f);
        
        // Counted and flagged here so DestructionFinished does not count the box a second time.
        CollectIngredientsManager.Instance.IngredientCollected(this);
        isCollected = true;
        // The hit colour and modifier are ignored; NONE and 0 are always passed.
        return base.Destruct(M3Color.NONE, 0);
    }

    /// <summary>
    /// Called when the empty tile has left the table
    /// </summary>
    public override void DestructionFinished()
    {
        // Covers boxes that leave the table without Destruct. Each box is counted exactly once.
        if (!isCollected)
        {
            CollectIngredientsManager.Instance.IngredientCollected(this);
            isCollected = true;
        }

        base.DestructionFinished();
    }
}

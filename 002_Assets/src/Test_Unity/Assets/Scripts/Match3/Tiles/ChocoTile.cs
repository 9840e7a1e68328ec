/*
 * Chocolate cell laid over a standard tile and counted by ChocolateManager; a hit on it or on a
 * neighbour destroys it.
 */
using UnityEngine;

public class ChocoTile : M3BaseTile
{

    public M3AnimationTrigger DamageAnimation;

    private bool isDestroyed;

    public override void SetGridPosition(int x, int y) {
        if (this.UnderlyingTile == null) {
            this.UnderlyingTile = CreateStandard(x, y);
            M3BaseTile.PlaceUnderlying(UnderlyingTile, x, y);
        }
        // Any object on the tile below is destroyed, so the chocolate starts on an empty cell.
        if (UnderlyingTile.currentObject) {
            GameObject.Destroy(UnderlyingTile.currentObject.gameObject);
        }
        ChocolateManager.Instance.ChocolateAdded();
        base.SetGridPosition(x, y);
    }

    public override M3BaseObject OnHit(M3Color hitByColor, float scoreModifier = 1) {
        // isDestroyed makes sure the count drops only once, even if the cell is hit again while
        // the animation plays. The grid is told at once, and the GameObject goes when the
        // animation ends.
        if (isDestroyed) return null;
        ChocolateManager.Instance.ChocolateRemoved();
        DamageAnimation.TriggerName = "destroy";
        DamageAnimation.StartAnimation(this.gameObject, null, OnDestroyFinished);
        Match3Grid.Instance.TileRemoved(this, this.UnderlyingTile);
        isDestroyed = true;
        
        return null;
    }

    public override void OnNeighbourHit(M3Color hitByColor) {
        OnHit(hitByColor);
    }

    private void OnDestroyFinished() {
        GameObject.Destroy(this.gameObject);
    }
}

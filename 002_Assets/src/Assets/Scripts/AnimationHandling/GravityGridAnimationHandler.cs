/*
 * Moves an object between tiles for each assign action. For GRAVITY it does no movement of its own
 * and only calls AssignedToTile. DRAG always uses 0.28 seconds whatever duration is passed.
 */
using UnityEngine;

public class GravityGridAnimationHandler : BaseAnimationHandler, IM3MoveAnimationHandler {
    public void Move(M3BaseObject o, M3BaseTile fromTile, M3BaseTile toTile, AssignAction action, float duration) {
        switch (action) {
            case AssignAction.GRAVITY:
                o.AssignedToTile();
                break;
            case AssignAction.DRAG:
                duration = 0.28f;
                BasicMove(o, fromTile, toTile, action, duration);
                break;
            default:
                BasicMove(o, fromTile, toTile, action, duration);
                break;
        }
    }
}

/*
 * Wobbles an object around its tile after a nearby landing. The offset fades linearly to zero over
 * Duration while swinging back and forth, and the event finishes early if the object is gone,
 * moving or has no tile.
 */
using UnityEngine;

public class ImpactEvent : MoveEvent {
    public float Duration;
    public float Delay;
    public float NormalizedTime;
    public Vector2 Offset;
    public int Waves;
    public bool Finished;
    public float Rotation;
    public bool Animate;

    public void Update()
    {
        if (!Obj || Obj.isAnimating || !Obj.currentTile)
        {
            Finished = true;
            return;
        }

        if (Delay > 0)
        {
            Delay -= Time.deltaTime;
            return;
        }

        if (Animate)
        {
            Animate = false;
        }

        NormalizedTime += Time.deltaTime / Duration;

        Vector2 off = Vector2.Lerp(Offset, Vector2.zero, NormalizedTime);

        // The multiplier ranges from -1 to 1. With Waves = 7, the argument runs from 0.5 to 14.5,
        // which is 3.5 back-and-forth swings, starting at -0.5.
        float pingPongOffsetMultiplier = -1 + Mathf.PingPong(NormalizedTime * Waves * 2 + 0.5f, 2);
        Vector2 delta = off * pingPongOffsetMultiplier;

        Vector2 newPos = (Vector2)Match3Grid.Instance.GetPositionFromTile(Obj.currentTile) + delta;
        Move(newPos);

        if(NormalizedTime > 1)
        {
            Finished = true;
        }
    }
}

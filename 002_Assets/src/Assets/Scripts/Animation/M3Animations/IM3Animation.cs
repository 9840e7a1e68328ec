/*
 * Base for components that play an animation and report back through two callbacks.
 */
using UnityEngine;

public abstract class IM3Animation : MonoBehaviour
{
    public abstract void StartAnimation(GameObject parent, EndAnimationDelegate onAnimationFinished, EndAnimationDelegate onEnd);
}

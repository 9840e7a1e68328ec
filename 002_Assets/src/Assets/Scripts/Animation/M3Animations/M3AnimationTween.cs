/*
 * Scales a parent object by tweening this object's own scale and copying that scale onto the
 * parent every frame. When the tween reports completion, the parent is snapped to the target scale
 * and onEnd is called. onAnimationFinished is called separately after delay seconds, if delay is
 * positive.
 */
using UnityEngine;

public class M3AnimationTween : IM3Animation
{
    private EndAnimationDelegate animationEnded;
    private EndAnimationDelegate animationVisualsEnded;
    public Vector3 to;
    public float delay;
    public float duration = 0.5f;

    private bool hasStarted;
    private bool isRunning;
    private GameObject parentObject;

    private void Update()
    {
        if (!hasStarted)
        {
            return;
        }

        // If the parent is destroyed mid-tween, this helper object destroys itself.
        if (parentObject == null || parentObject.transform == null)
        {
            hasStarted = false;
            Destroy(gameObject);
            return;
        }

        if (isRunning)
        {
            parentObject.transform.localScale = transform.localScale;
        }
    }

    public override void StartAnimation(GameObject parent, EndAnimationDelegate onAnimationFinished, EndAnimationDelegate onEnd)
    {
        parentObject = parent;
        animationEnded = onEnd;

        transform.localScale = parent.transform.localScale;
        var animation = TweenScale.Begin(gameObject, duration, to);
        // The tween sends AnimationFinished to this object by name when it completes, so the
        // method's name must match this string.
        animation.callWhenFinished = "AnimationFinished";
        animation.eventReceiver = gameObject;
        animation.method = UITweener.Method.EaseIn;
        animation.ignoreTimeScale = false;

        isRunning = true;
        hasStarted = true;

        animationVisualsEnded = onAnimationFinished;

        if (delay > 0f && animationVisualsEnded != null)
        {
            Invoke("AnimationVisualsEnded", delay);
        }
    }

    private void AnimationVisualsEnded()
    {
        animationVisualsEnded();
    }

    public void AnimationFinished()
    {
        parentObject.transform.localScale = to;
        isRunning = false;
        animationEnded();
    }
}

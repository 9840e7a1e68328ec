/*
 * Fires an Animator trigger and calls onEnd once, either when layer 0 has played its state through
 * and left any transition, or earlier if AnimationFinished runs first. onAnimationFinished is not
 * used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class M3AnimationTrigger : IM3Animation
{
    public string TriggerName;

    public Animator Animator;

    private EndAnimationDelegate animationEnded;

    public override void StartAnimation(GameObject parent, EndAnimationDelegate onAnimationFinished = null, EndAnimationDelegate onEnd = null)
    {
        Animator.SetTrigger(TriggerName);
        animationEnded = onEnd;

        StartCoroutine(Guard());
    }

    private IEnumerator Guard()
    {
        yield return null;

        while (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1 || Animator.IsInTransition(0))
        {
            yield return null;
        }

        if (animationEnded != null)
        {
            animationEnded();
            // Clearing the callback means that whichever of Guard and AnimationFinished runs first
            // is the only one to call onEnd.
            animationEnded = null;
        }
    }

    public void AnimationFinished()
    {
        if (animationEnded != null)
        {
            animationEnded();
            animationEnded = null;
        }
    }
}

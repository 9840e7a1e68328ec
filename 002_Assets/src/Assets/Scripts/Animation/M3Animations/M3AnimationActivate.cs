/*
 * Switches configured objects on or off at the start and end of an effect. StartAnimation stores
 * the callbacks and applies the start toggles. AnimationFinished applies the end toggles and calls
 * onEnd, and it runs once the particle system has died.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class M3AnimationActivate : IM3Animation
{
    public GameObject activateOnStart;
    public GameObject activateOnEnd;

    public GameObject deActivateOnStart;
    public GameObject deActivateOnEnd;

    public ParticleSystem ParticleSystem;

    public float delay;

    public bool animationEndsWithParticles = true;

    private EndAnimationDelegate animationEnded;
    private EndAnimationDelegate animationFinished;

    public void OnEnable()
    {
        if (ParticleSystem != null)
        {
            // Polling begins on enable, whether or not StartAnimation has run, and checks every
            // 0.25 s whether the system or any of its children is still alive.
            StartCoroutine(CheckIfAlive());
        }
    }

    private IEnumerator CheckIfAlive()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.25f);

            if (!ParticleSystem.IsAlive(true))
            {
                AnimationFinished();
                break;
            }
        }
    }

    private IEnumerator ActivateDelayed()
    {
        yield return new WaitForSeconds(delay);

        if (animationFinished != null)
            animationFinished();
    }

    public override void StartAnimation(GameObject parent, EndAnimationDelegate onAnimationFinished, EndAnimationDelegate onEnd)
    {
        animationEnded = onEnd;
        animationFinished = onAnimationFinished;

        if (activateOnStart != null)
        {
            activateOnStart.SetActive(true);
        }

        if (deActivateOnStart != null)
        {
            deActivateOnStart.SetActive(false);
        }

        // onAnimationFinished is called only on this path, after delay seconds. When particles end
        // the effect, or when delay is zero, it is not called.
        if (!animationEndsWithParticles && delay > 0)
        {
            StartCoroutine("ActivateDelayed");
        }
    }

    public void AnimationFinished()
    {
        if (activateOnEnd != null)
        {
            activateOnEnd.SetActive(true);
        }

        if (deActivateOnEnd != null)
        {
            deActivateOnEnd.SetActive(false);
        }

        if (animationEnded != null)
            animationEnded();
    }
}

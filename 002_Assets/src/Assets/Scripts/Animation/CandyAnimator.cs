/*
 * Drives a candy's local scale and position each frame from a small state machine: SetAnimation
 * picks a mode and restarts the hint clock, and Update advances that mode. Falling, Landing and
 * BouncingBack ease the scale toward a target. Landing hands off to BouncingBack, and BouncingBack
 * to None, once the y scale comes within 0.008 of its goal. The two hint modes instead play fixed
 * looping timelines measured by dt. The two-argument SetAnimation supplies the offset that
 * HintBounce hops to.
 */
using UnityEngine;

public class CandyAnimator : MonoBehaviour
{
    public Vector3 baseScale = new Vector3(1f, 1f, 1f);
    public Vector3 fallingTargetScale = new Vector3(0.8f, 1.25f, 1f);
    public Vector3 LandSquashScale = new Vector3(1.1f, 0.75f, 1f);

    /// <summary>
    /// Derived from baseScale on each single-argument SetAnimation call; base (1,1,1) gives
    /// (1.1,1.05,1). HintWiggle squashes toward it, and the two-argument overload leaves it
    /// unchanged.
    /// </summary>
    private Vector3 HintSquashScale;
    private AnimationType currentAnimationType = AnimationType.None;

    private float landingTime;
    private float dt;
    /// <summary>
    /// Local offset that HintBounce rises to and returns from; only the two-argument SetAnimation
    /// sets it.
    /// </summary>
    private Vector3 controlPoint;

    public enum AnimationType
    {
        Falling,
        Landing,
        BouncingBack,
        HintBounce,
        HintWiggle,
        None
    }

    public void SetAnimation(AnimationType type)
    {
        if (type == AnimationType.Landing)
        {
            landingTime = Time.time;
        }

        currentAnimationType = type;
        HintSquashScale = new Vector3(baseScale.x + 0.1f, baseScale.y + 0.05f, baseScale.z);

        // Restarting dt makes a hint timeline begin again with its full initial wait.
        dt = 0;
    }

    public void SetAnimation(AnimationType type, Vector3 controlPoint)
    {
        if (type == AnimationType.Landing)
        {
            landingTime = Time.time;
        }

        currentAnimationType = type;
        this.controlPoint = controlPoint;

        dt = 0;
    }

    public void Update()
    {
        switch (currentAnimationType)
        {
            case AnimationType.None:
                // None re-applies the rest pose every frame, which clears any offset or scale left
                // by an interrupted mode.
                transform.localPosition = Vector3.zero;
                transform.localScale = baseScale;
                break;
            case AnimationType.Falling:
                // A Lerp fraction of deltaTime times a rate closes a share of the remaining gap
                // each frame, about 5% at 60 fps here. The scale therefore approaches the target
                // without ever reaching it exactly, which is why the later phases end on a 0.008
                // tolerance instead.
                transform.localScale = Vector3.Lerp(transform.localScale, fallingTargetScale, Time.deltaTime * 3f);
                break;
            case AnimationType.Landing:

                transform.localScale = Vector3.Lerp(transform.localScale, LandSquashScale, Time.deltaTime * 25f);
                if (System.Math.Abs(transform.localScale.y - LandSquashScale.y) < 0.008)
                {
                    currentAnimationType = AnimationType.BouncingBack;
                }

                break;
            case AnimationType.BouncingBack:
                transform.localScale = Vector3.Lerp(transform.localScale, baseScale, Time.deltaTime * 15f);
                if (System.Math.Abs(transform.localScale.y - baseScale.y) < 0.008)
                {
                    currentAnimationType = AnimationType.None;
                }

                break;
            case AnimationType.HintBounce:

                // With the values below, a HintBounce cycle waits 1.2 s and then moves through
                // these steps: rise to controlPoint (1.2–1.4), down to controlPoint/1.5 (1.4–1.5),
                // up again (1.5–1.6), down (1.6–1.7), and back to zero (1.7–1.9).
                dt += Time.deltaTime;

                float delay = 1.2f;
                float delayToWigglesStart = 1.3f;

                float animLength = 0.2f;

                float squashLength = 0.1f;
                float streachLength = 0.1f;
                float animWigglesLength = 0.1f;



                // Returning during the wait leaves the pose as it is; nothing follows the switch,
                // so no other work is skipped.
                if (dt < delay) return;

                //init go up
                if (dt <= delay + animLength)
                    transform.localPosition = Vector3.Lerp(Vector3.zero, controlPoint, (dt - delay) / animLength);


                if (dt > delay + animLength && dt < delay + animLength + squashLength)
                    transform.localPosition = Vector3.Lerp(controlPoint, Vector3.zero + (controlPoint / 1.5f), (dt - (delay + animLength)) / squashLength);

                if (dt > delay + animLength + squashLength && dt < delay + animLength + squashLength + streachLength)
                    transform.localPosition = Vector3.Lerp(Vector3.zero + (controlPoint / 1.5f), controlPoint, (dt - (delay + animLength + squashLength)) / streachLength);

                if (dt > delay + animLength + squashLength + streachLength && dt < delay + animLength + squashLength + streachLength + squashLength)
                    transform.localPosition = Vector3.Lerp(controlPoint, Vector3.zero + (controlPoint / 1.5f), (dt - (delay + animLength + squashLength + streachLength)) / squashLength);

                if (dt > delay + animLength + squashLength + streachLength + squashLength && dt < delay + animLength + squashLength + streachLength + squashLength + animLength)
                    transform.localPosition = Vector3.Lerp(Vector3.zero + (controlPoint / 1.5f), Vector3.zero, (dt - (delay + animLength + squashLength + streachLength + squashLength)) / animLength);
                //end go up



                if (dt <= delayToWigglesStart + animWigglesLength)
                    transform.localScale = Vector3.Lerp(baseScale, LandSquashScale, (dt - delay) / animWigglesLength);


                // Vector3.Lerp clamps its fraction to 0..1, so a scale segment holds its end value
                // once its fraction passes 1.
                if (dt > delayToWigglesStart + animWigglesLength && dt <= delayToWigglesStart + 2 * animWigglesLength)
                    transform.localScale = Vector3.Lerp(LandSquashScale, baseScale, (dt - delay - animWigglesLength) / animWigglesLength);


                if (dt > delayToWigglesStart + 2 * animWigglesLength && dt <= delayToWigglesStart + 3 * animWigglesLength)
                    transform.localScale = Vector3.Lerp(baseScale, LandSquashScale, (dt - delay - 2 * animWigglesLength) / animWigglesLength);


                if (dt > delayToWigglesStart + 3 * animWigglesLength && dt <= delayToWigglesStart + 4 * animWigglesLength)
                    transform.localScale = Vector3.Lerp(LandSquashScale, baseScale, (dt - delay - 3 * animWigglesLength) / animWigglesLength);


                // dt resets at the end of the position timeline, 1.9 s, so the cycle loops with a
                // fresh 1.2 s wait.
                if (dt > delay + animLength + squashLength + streachLength + squashLength + animLength)
                {
                    dt = 0;
                }
                break;

            case AnimationType.HintWiggle:

                dt += Time.deltaTime;

                // Switch sections share one scope, so the locals declared under HintBounce are
                // reused here and must be assigned before use.
                delay = 1.3f;
                animWigglesLength = 0.1f;

                if (dt < delay) return;

                // Four 0.1 s segments from 1.3 to 1.7 s swing the scale from base to
                // HintSquashScale and back, twice.
                if (dt <= delay + animWigglesLength)
                    transform.localScale = Vector3.Lerp(baseScale, HintSquashScale, (dt - delay) / animWigglesLength);


                if (dt > delay + animWigglesLength && dt <= delay + 2 * animWigglesLength)
                    transform.localScale = Vector3.Lerp(HintSquashScale, baseScale, (dt - delay - animWigglesLength) / animWigglesLength);


                if (dt > delay + 2 * animWigglesLength && dt <= delay + 3 * animWigglesLength)
                    transform.localScale = Vector3.Lerp(baseScale, HintSquashScale, (dt - delay - 2 * animWigglesLength) / animWigglesLength);


                if (dt > delay + 3 * animWigglesLength && dt <= delay + 4 * animWigglesLength)
                    transform.localScale = Vector3.Lerp(HintSquashScale, baseScale, (dt - delay - 3 * animWigglesLength) / animWigglesLength);


                // A 0.2 s rest after the last wiggle makes each cycle 1.9 s: a 1.3 s wait, 0.4 s
                // of wiggle and 0.2 s of rest.
                if (dt > delay + 4 * animWigglesLength + 0.2f)
                {
                    dt = 0;
                }

                break;
        }
    }
}

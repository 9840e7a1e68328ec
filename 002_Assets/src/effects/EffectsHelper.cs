/*
 * Runs the game's flight and blast animations as coroutines on one persistent object. Callers go
 * through Instance, which creates the object on first use. The object survives scene loads, and
 * each scene load stops its running coroutines and resets the count of flying candies. Most
 * flights move a spawned effect along a quadratic Bézier curve from the start, through a control
 * point, to the end. The motion is eased to start slowly and speed up, and afterwards the effect
 * is destroyed, a pooled landing explosion may spawn, and a callback may run. Positions seen by
 * the main camera are converted into the UI camera's world space.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using CandyBandit;

public class EffectsHelper : MonoBehaviour
{
    private static EffectsHelper inst;

    /// <summary>
    /// Number of candy flights in progress; the goal sound plays only when the last one lands.
    /// </summary>
    int flyingCandy = 0;

    /// <summary>
    /// Lazily creates a GameObject carrying this component when no instance exists.
    /// </summary>
    public static EffectsHelper Instance
    {
        get
        {
            if(inst == null)
            {
                GameObject go = new GameObject("EffectHelper");
                inst = go.AddComponent<EffectsHelper>();
            }

            return inst;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Unity calls this after a scene loads. Stopping the coroutines means pending flights never
    /// reach their decrement or callbacks, so the counter is zeroed to match.
    /// </summary>
    void OnLevelWasLoaded()
    {

        StopAllCoroutines();
        flyingCandy = 0;
    }

    public delegate void CollectEffectFinished(M3Color c);

    /// <summary>
    /// Flies a candy sprite of obj's color toward to and passes that color to onFinished on
    /// arrival. With isGui true, the start point is mapped from the main camera to the UI camera
    /// and controlPoint is read as UI viewport coordinates. Otherwise, both are used as world
    /// positions.
    /// </summary>
    public void CollectEffect(M3BaseObject obj, string effectPrefabName, Transform to, Vector3 controlPoint, float duration, bool isGui = true, CollectEffectFinished onFinished = null)
    {
        CBAudioManager.Instance.PlaySound("ingame_flyingcandy-start", obj.transform.position);

        Vector3 from;

        if(isGui)
        {
            var helper = Camera.main.WorldToScreenPoint(obj.transform.position);
            from = UIIngame.Instance.UICamera.ScreenToWorldPoint(helper);
            controlPoint = UIIngame.Instance.UICamera.ViewportToWorldPoint(controlPoint);
        }
        else
        {
            from = obj.transform.position;
        }

        //effect
        GameObject effect = (GameObject)Instantiate(Resources.Load(effectPrefabName), from, Quaternion.identity);

        //set sprite

        ((SpriteRenderer)effect.renderer).sprite = CollectCandyGameMode.GetSpriteByColor(obj.color);

        // The z value held for the whole flight: 30 for UI flights and -7 on the board.
        float depth = isGui ? 30 : -7;
        
        StartCoroutine(CollectCandyCoroutine(effect, effect.transform.position, to.position, controlPoint, duration, obj.color, onFinished, depth));
    }

    public void ColorBombRay(
        GameObject effect,
        Vector3 from,
        Vector3 target,
        float time,
        M3BaseTile targetTile,
        System.Action<M3BaseTile> onFinished
    )
    {
        ComboHelper.LaserSound(from);

        StartCoroutine(DoColorBombRay(effect, from, target, time, targetTile, onFinished));
    }

    /// <summary>
    /// Moves the effect in a straight line to target over time seconds. Vector3.Lerp clamps t, so
    /// the last frame lands exactly on target before the effect is destroyed and onFinished runs.
    /// </summary>
    private IEnumerator DoColorBombRay(
        GameObject effect,
        Vector3 from, Vector3 target,
        float time,
        M3BaseTile targetTile,
        System.Action<M3BaseTile> onFinished
    )
    {
        float t = 0;
        while(t < 1)
        {
            t += Time.deltaTime / time;
            yield return null;

            effect.transform.position = Vector3.Lerp(from, target, t);
        }

        Destroy(effect);
        onFinished(targetTile);
    }

    IEnumerator CollectCandyCoroutine(
        GameObject effect,
        Vector3 from,
        Vector3 to,
        Vector3 controlPoint,
        float duration,
        M3Color c,
        CollectEffectFinished onFinished,
        float depth
    )
    {
        // Incremented here and decremented after the loop, so it counts flights in progress.
        flyingCandy++;

        from.z = depth;
        to.z = depth;

        controlPoint.z = depth;

        float t = 0f;

    	while (t < 1) {
    		float u = t/1f;
    	    // The easing l = 1 - sin((1 - u)·π/2) runs from 0 at u = 0 to 1 at u = 1, and is about
    	    // 0.29 at u = 0.5, so the motion accelerates.
    	    float l = 1 - Mathf.Sin((1-u)/(1/(Mathf.PI / 2)));
    	    // Lerping along both legs, then between those two points, gives the point on the
    	    // quadratic Bézier curve at parameter l.
    	    Vector3 m1 = Vector3.Lerp(from, controlPoint, l);
    	    Vector3 m2 = Vector3.Lerp(controlPoint, to, l);
    	    effect.transform.position = Vector3.Lerp(m1, m2, l);
    	    t += Time.deltaTime / duration;
            yield return null;
    	}

        flyingCandy--;

        // With three flights, the first two landings leave the count at 2 and 1 and stay silent;
        // the third brings it to 0 and plays the sound.
        if(flyingCandy < 1)
        {
            CBAudioManager.Instance.PlaySound("ingame_flyingcandy-goal",
                Camera.main.ViewportToScreenPoint(new Vector3(to.x, to.y, 10)));
        }

        Destroy(effect);
        if (onFinished != null)
        {
            onFinished(c);
        }
    }

    /// <summary>
    /// Works like CollectEffect but loads a prefab under effects/ and has no callback; it ends with
    /// the landing sound and a pooled explosion.
    /// </summary>
    public void CollectIngredientEffect(string effectPrefabName, Transform from, Transform to, Vector3 controlPoint, float duration)
    {
        var helper = Camera.main.WorldToScreenPoint(from.position);

        Vector3 fromPoint = UIIngame.Instance.UICamera.ScreenToWorldPoint(helper);

        controlPoint = UIIngame.Instance.UICamera.ViewportToWorldPoint(controlPoint);
        var toPoint = to.position;

        //effect
        GameObject effect = (GameObject)Instantiate(Resources.Load<GameObject>("effects/" + effectPrefabName));
        effect.transform.position = fromPoint;

        var co = DoCollectIngredientEffect(effect, fromPoint, toPoint, controlPoint, duration);
        StartCoroutine(co);
    }

    IEnumerator DoCollectIngredientEffect(
        GameObject effect,
        Vector2 from,
        Vector2 to,
        Vector2 controlPoint,
        float duration
    )
    {
        float t = 0;

        while (t < 1)
        {
            float u = t / 1f;
            float l = 1 - Mathf.Sin((1 - u) / (1 / (Mathf.PI / 2)));
            Vector2 m1 = Vector2.Lerp(from, controlPoint, l);
            Vector2 m2 = Vector2.Lerp(controlPoint, to, l);
            // The curve is computed in 2D and z is fixed at 30.
            effect.transform.position = (Vector3)Vector2.Lerp(m1, m2, l) + Vector3.forward * 30;
            t += Time.deltaTime / duration;
            yield return null;
        }

        CBAudioManager.Instance.PlaySound("ingame_moves-landing", effect.transform.position);

        CFX_SpawnSystem.GetNextObject("EndGameStarExplosion", true).transform.position = effect.transform.position;

        Destroy(effect);
    }

    public delegate void EndGameStarFinished(M3BaseTile refTile);

    /// <summary>
    /// Flies a star prefab from a UI transform to a board tile, then calls onFinished with
    /// referenceTile. The source is already in UI space, so only the target is converted from the
    /// main camera.
    /// </summary>
    public void EndGameStarEffect(
        string effectPrefabName,
        Transform from,
        Transform to,
        Vector3 controlPoint,
        float duration,
        EndGameStarFinished onFinished,
        M3BaseTile referenceTile,
        string sound
    )
    {
        var helper = Camera.main.WorldToScreenPoint(to.position);

        Vector3 target = UIIngame.Instance.UICamera.ScreenToWorldPoint(helper);

        controlPoint = UIIngame.Instance.UICamera.ViewportToWorldPoint(controlPoint);
        var source = (Vector2)from.position;

        //effect
        GameObject effect = (GameObject)Instantiate(Resources.Load<GameObject>("effects/" + effectPrefabName));
        effect.transform.position = (Vector3)source + Vector3.forward * 30;

        CBAudioManager.Instance.PlaySound(sound, effect.transform);

        var co = EndGameStarRoutine(effect, source, target, controlPoint, duration, onFinished, referenceTile);
        StartCoroutine(co);
    }

    private IEnumerator EndGameStarRoutine(
        GameObject effect,
        Vector3 from,
        Vector3 to,
        Vector3 controlPoint,
        float duration,
        EndGameStarFinished onFinished,
        M3BaseTile referenceTile
    )
    {
        float t = 0;

        while (t < 1)
        {
            float u = t / 1f;
            float l = 1 - Mathf.Sin((1 - u) / (1 / (Mathf.PI / 2)));
            Vector2 m1 = Vector2.Lerp(from, controlPoint, l);
            Vector2 m2 = Vector2.Lerp(controlPoint, to, l);
            var twoDPos = Vector2.Lerp(m1, m2, l);

            effect.transform.position = (Vector3)twoDPos + Vector3.forward * 30;
            t += Time.deltaTime / duration;
            yield return null;
        }

        CBAudioManager.Instance.PlaySound("ingame_moves-landing", effect.transform.position);

        CFX_SpawnSystem.GetNextObject("EndGameStarExplosion", true).transform.position = effect.transform.position;
        Destroy(effect);

        if (onFinished != null)
        {
            onFinished(referenceTile);
        }
    }

    /// <summary>
    /// Static entry point that runs the blast on the shared instance.
    /// </summary>
    public static void VisualLineBlast(
        Vector3 origin,
        List<Vector3> directions,
        string particlePath = "LineBlastParticle",
        float speed = 40f,
        float time = 2.5f
    )
    {
        Instance.StartCoroutine(
            Instance.DoVisualLineBlast(origin, directions, particlePath, speed, time)
        );
    }

    public IEnumerator DoVisualLineBlast(
        Vector3 origin,
        List<Vector3> directions,
        string particleName,
        float speed,
        float time = 2.5f
    )
    {
        // Shifts the origin 5 units along negative z before the particles are placed.
        origin -= Vector3.forward * 5;

        List<ParticleSystem> blastEffects = new List<ParticleSystem>();

        foreach(var dir in directions)
        {
            var effect = CFX_SpawnSystem.GetNextObject(particleName, false);
            effect.transform.position = origin;
            // Only the x and y of each direction are used, so the particles travel in the board
            // plane.
            effect.transform.forward = new Vector3(dir.x, dir.y);
            effect.SetActive(true);

            blastEffects.Add(effect.GetComponent<ParticleSystem>());
        }

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / time;
            foreach (var effect in blastEffects)
            {
                // A destroyed ParticleSystem compares equal to null, so it is skipped.
                if (!effect) continue;
                // Each particle moves along its own forward axis at speed units per second; with
                // the defaults of 40 and 2.5 s, that is about 100 units.
                effect.transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.Self);
            }

            yield return null;
        }

        // Pooled objects are deactivated rather than destroyed so the pool can hand them out
        // again.
        foreach(var blastEffect in blastEffects.Where(blastEffect => blastEffect))
        {
            blastEffect.gameObject.SetActive(false);
        }
    }

    public void BanditAnimation(GameObject bandit)
    {
        StartCoroutine(BanditAnimationCoroutine(bandit));
    }

    /// <summary>
    /// Throws the bandit on an arc over 0.7 s: the control point is 2 right and 4 up from its local
    /// start, and the end is at y = -19 below that x. Afterwards it tells the Bandit component that
    /// destruction is finished.
    /// </summary>
    public IEnumerator BanditAnimationCoroutine(GameObject bandit)
    {
        Vector3 from = bandit.transform.localPosition;
        Vector3 controlPoint = from;
        controlPoint += new Vector3(2f, 4f, 0f);
        Vector3 to = new Vector3(controlPoint.x, -19f, 0f);

        float depth = -3;

        float duration = 0.7f;

        float t = 0f;

        while (t < 1)
        {
            float u = t / 1f;
            float l = 1 - Mathf.Sin((1 - u) / (1 / (Mathf.PI / 2)));
            Vector3 m1 = Vector3.Lerp(from, controlPoint, l);
            Vector3 m2 = Vector3.Lerp(controlPoint, to, l);
            Vector3 twoDPos = Vector3.Lerp(m1, m2, l);

            Vector3 position = twoDPos + Vector3.forward * depth;
            bandit.transform.localPosition = position;
            // The rotation adds up frame by frame and its step grows with t, so the spin speeds up
            // toward the end.
            bandit.transform.Rotate(Vector3.forward, -25f * t);

            t += Time.deltaTime / duration;

            yield return null;
        }

        bandit.GetComponent<Bandit>().DestructionFinished();
    }

}

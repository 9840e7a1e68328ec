/*
 * Base behaviour for grid pieces, holding the tile link, swipe and click permissions, color and
 * lifecycle flags. Start runs spawnAnimation, and isSpawning stays set until SpawnFinished.
 * Destruct plays a destroy animation whose callbacks first free the tile
 * (DestroyAnimationComplete), then deactivate the object and return it to InGameObjectPool
 * (DestructionFinished). A one-second guard forces that finish if the callback never comes. Reset
 * clears the flags so a pooled object can be reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class M3BaseObject : MonoBehaviour, IPoolableObject
{
    public M3BaseTile currentTile;

    public bool allowHorizontalSwipe;
    public bool allowVerticalSwipe;
    public bool allowClick;
    public bool allowShuffle;

    /// <summary>
    /// thisisdestroyed keeps Destruct from running twice; Reset clears it together with gotMatched
    /// and isAnimating.
    /// </summary>
    public bool gotMatched;

    [HideInInspector]
    public float LastMoved;

    public bool isAnimating;
    public bool thisisdestroyed;
    public bool ScheduledForDestruct;
    public GravityEvent CurrenEvent;

    public GameObject graphics;
    public float score = 1;

    public bool allowFalling = true;

    public M3Color color;
    public IM3Animation spawnAnimation;
    public IM3Animation destroyAnimation;
    private Coroutine destroyGuard;

    public GameObject MergeGraphics;

    public CandyAnimator GraphicsAnimator;
    public bool isSpawning = true;

    public virtual bool IsDestructable()
    {
        return true;
    }

    public virtual bool CanFallToTile(M3BaseTile tile)
    {
        return true;
    }

    public bool AllowSwipe(DragDirection dragDirection)
    {
        // Both flags allow any direction, while one flag allows only its axis: horizontal-only
        // accepts LEFT and RIGHT but rejects UP.
        if (allowHorizontalSwipe && allowVerticalSwipe)
            return true;

        if (allowHorizontalSwipe)
        {
            if (dragDirection == DragDirection.LEFT || dragDirection == DragDirection.RIGHT)
                return true;
        }

        if (allowVerticalSwipe)
        {
            if (dragDirection == DragDirection.UP || dragDirection == DragDirection.DOWN)
                return true;
        }
        return false;
    }

    public virtual bool IsComboObject()
    {
        return false;
    }

    public virtual SpecialObjectType SpecialObject
    {
        get
        {
            return SpecialObjectType.NONE;
        }
    }

    public bool IsActive
    {
        get
        {
            return isAnimating || isSpawning;
        }
    }

    void Start()
    {
        SpawnObject();
    }

    public virtual void SpawnObject()
    {
        if (spawnAnimation != null)
        {
            isSpawning = true;
            spawnAnimation.StartAnimation(gameObject, null, SpawnFinished);
        }
    }

    public bool MatchesColor(M3BaseObject obj)
    {
        if (obj == null)
            return false;

        // NONE never matches, not even a wildcard; a wildcard matches any non-NONE color.
        if (color == M3Color.NONE || obj.color == M3Color.NONE)
            return false;

        //Wildcard cases

        if (color == M3Color.WILDCARD || obj.color == M3Color.WILDCARD)
            return true;

        return color == obj.color;
    }

    public virtual M3BaseObject Destruct(M3Color hitByColor = M3Color.NONE, float scoreModifier = 1)
    {
        // An inactive object returns null without setting any flag.
        if (!gameObject.activeInHierarchy)
            return null;

        if (thisisdestroyed)
            return null;

        gotMatched = true;
        isAnimating = true;
        thisisdestroyed = true;

        // Without an assigned destroy animation, a tween toward zero is built once on a child
        // object, with a random 0.1–0.3 duration after a 0.1 delay, and kept for later calls.
        if (destroyAnimation == null)
        {
            GameObject temp = new GameObject();
            temp.transform.parent = transform;
            temp.AddComponent<M3AnimationTween>();
            M3AnimationTween animTween = temp.GetComponent<M3AnimationTween>();
            animTween.to = Vector3.zero;
            animTween.duration = UnityEngine.Random.Range(0.1f, 0.3f);
            animTween.delay = 0.1f;
            destroyAnimation = animTween;
        }


        destroyAnimation.StartAnimation(gameObject, DestroyAnimationComplete, DestructionFinished);

        // The guard finishes destruction after one second if the animation's finish callback has
        // not run by then.
        if (gameObject.activeInHierarchy)
            destroyGuard = StartCoroutine(DestroyGuard());

        if (Match3Grid.Instance.ObjectDestroyed != null)
            Match3Grid.Instance.ObjectDestroyed(this, scoreModifier);

        return this;
    }

    public virtual void DestroyAnimationComplete()
    {
        isAnimating = false;
        // Frees the cell before the object is pooled; currentTile must still be set here.
        currentTile.currentObject = null;
        currentTile = null;
    }

    private IEnumerator DestroyGuard()
    {
        yield return new WaitForSeconds(1);
        if (gameObject.activeInHierarchy)
            DestructionFinished();
    }


    public virtual void DestructionFinished()
    {
        // Stopping the guard keeps it from finishing again after the object has been pooled and
        // reused.
        if (destroyGuard != null) StopCoroutine(destroyGuard);
        isAnimating = false;
        gameObject.SetActive(false);

        // The tile link may already have been cleared by DestroyAnimationComplete.
        if (currentTile)
        {
            currentTile.currentObject = null;
            currentTile = null;
        }
        InGameObjectPool.Instance.DestroyObject(gameObject);
    }

    public virtual void AssignedToTile()
    {

    }

    /// <summary>
    /// 0.1 along local z here, against -1 in SetFrontDepth.
    /// </summary>
    public virtual void SetBehindDepth()
    {
        graphics.transform.localPosition = new Vector3(0, 0, 0.1f);
    }

    public virtual void SetFrontDepth()
    {
        graphics.transform.localPosition = new Vector3(0, 0, -1);
    }

    public void SpawnFinished()
    {
        isSpawning = false;
    }

    public virtual void SetMergeGraphics(Vector3 up)
    {
        if (MergeGraphics)
        {
            MergeGraphics.transform.up = up;
            MergeGraphics.SetActive(true);
        }

    }

    public void MoveFinished()
    {
        isAnimating = false;
    }

    public virtual void Click(M3BaseObject ignoreObject = null)
    {

    }

    public virtual void DelayedDestruct()
    {
        // Only objects whose name contains "exploding" react, with a sound and an explosion of the
        // surrounding objects.
        if (gameObject.name.Contains("exploding"))
        {
            CBAudioManager.Instance.PlaySound("ingame_cherry", transform.position);

            DestructionHelper.ExplodeSurroundingObjects(this, currentTile);
        }
    }

    public virtual M3BaseObject OnMatched(DragDirection lastDirection, List<M3BaseTile> matches)
    {
        return this.Destruct(M3Color.NONE, 0);
    }

    public void GraphicsAnimation(CandyAnimator.AnimationType type)
    {
        if (GraphicsAnimator)
        {
            GraphicsAnimator.SetAnimation(type);
        }
    }

    public void GraphicsAnimation(CandyAnimator.AnimationType type, Vector3 controlPoint)
    {
        if (GraphicsAnimator)
        {
            GraphicsAnimator.SetAnimation(type, controlPoint);
        }
    }

    public static bool CanBeDestroyed(M3BaseObject o)
    {
        // Bridge parts and friendly bandits give false; all other types give true.
        return !(o is BridgePart || o is FriendlyBandit);
    }

    public virtual void PlayLandingSound()
    {
        // Landing sounds are muted once the level is complete; the clip index is 1 to 5.
        if (!FeedbackManager.Instance.levelComplete)
        {
            CBAudioManager.Instance.PlaySound("ingame_candy-falling_" + UnityEngine.Random.Range(1, 6), this.transform.position - Vector3.forward, 0f, 0.5f, 0f, false, 255);
        }
    }

    public virtual bool CanMerge()
    {
        return !(currentTile is LockTile);
    }


    public void Reset()
    {
        // Removes a tween attached to the root itself and hides the destroy animation's object,
        // then clears the state so the pooled object starts like a fresh one.
        M3AnimationTween scaleY = gameObject.GetComponent<M3AnimationTween>();
        if (scaleY) Destroy(scaleY);
        if (destroyAnimation != null) destroyAnimation.gameObject.SetActive(false);

        graphics.SetActive(true);
        gotMatched = false;
        ScheduledForDestruct = false;
        LastMoved = 0;
        isAnimating = false;
        thisisdestroyed = false;
        currentTile = null;
        // Unlinks the pending gravity event from this object before dropping it.
        if (CurrenEvent != null) CurrenEvent.Obj = null;
        CurrenEvent = null;
    }

}

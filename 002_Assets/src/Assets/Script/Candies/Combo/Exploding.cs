/*
 * A combo candy that blows up the objects around its tile, with two routes to the blast. OnMatched
 * only charges it: it parents a blastChargeCherry effect, sets ScheduledForDestruct, starts the
 * activation animation and returns itself so that it stays on the board, and DelayedDestruct
 * explodes it later. A direct Destruct explodes it at once and also counts a combo trigger. Both
 * sound helpers share static timestamps, so across all instances each sound plays at most once per
 * 0.1 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Exploding is destroyed by a matching color match
/// </summary>
public class Exploding : ColorSwitchableObject
{
    public M3AnimationTrigger ActivatedAnimation;

    public override bool IsComboObject() { return true; }

    /// <summary>
    /// Static, so the 0.1 second limit applies to all Exploding objects together; for example, ten
    /// cherries exploding in the same frame play one sound.
    /// </summary>
    private static float lastExplodingSound;
    private static float lastLoadingSound;

    public override SpecialObjectType SpecialObject { get { return SpecialObjectType.EXPLODING; } }

    /// <summary>
    /// Lets SpawnObject run on the first tile assignment only, not on later moves.
    /// </summary>
    private bool firstAssign = true;

    /// <summary>
    /// Unity Start method
    /// </summary>
    void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Initializes the object
    /// </summary>
    private void Initialize()
    {
        SetColor(color);
    }

    /// <summary>
    /// Resets to initial state
    /// </summary>
    public void Reset()
    {
        color = M3Color.NONE;
    }

    /// <summary>
    /// unity3d
    /// </summary>
	public override void AssignedToTile() { if (firstAssign) { firstAssign = false; SpawnObject(); } }

    /// <summary>
    /// Destructs the object with absolute priority
    /// </summary>
    /// <param name="hitByColor">Projectile color that destructs the object</param>
    /// <returns></returns>
    public override M3BaseObject Destruct(M3Color hitByColor, float scoreModifier)
    {
        if (thisisdestroyed) return null;

        gotMatched = true;
        // Set before the surrounding blast, so if that blast reaches this object again, the nested
        // call returns null at the guard above.
        thisisdestroyed = true;
        ScoreManager.Instance.ComboCandyTriggered();
        PlayExplosionSound(transform.position);

        DestructionHelper.ExplodeSurroundingObjects(this, currentTile);

        return base.Destruct(hitByColor, scoreModifier);
    }

    private static void PlayExplosionSound(Vector3 position)
    {
        // Example: with the last sound at 5.00, a call at 5.05 is skipped because 5.00 > 4.95,
        // while a call at 5.12 plays.
        if (lastExplodingSound > Time.time - 0.1f) return;
        lastExplodingSound = Time.time;
        CBAudioManager.Instance.PlaySound("ingame_cherry", position, 0, 0.5f);
    }

    public override M3BaseObject OnMatched(DragDirection lastDirection, List<M3BaseTile> matches)
    {
        //It has done it job. Destroy.
        GameObject explosionInstance = (GameObject)GameObject.Instantiate(Resources.Load("effects/blastChargeCherry"), transform.position + Vector3.back * 5, Quaternion.identity);
        // The charge effect follows this object; it was spawned 5 units along -z from it.
        explosionInstance.transform.SetParent(transform);

        gotMatched = true;
        ScheduledForDestruct = true;
        ActivatedAnimation.StartAnimation(gameObject);
        PlayLoadingSound(transform.position);
        return this;
    }

    public static void PlayLoadingSound(Vector3 position)
    {
        if (lastLoadingSound > Time.time - 0.1f) return;
        lastLoadingSound = Time.time;
        CBAudioManager.Instance.PlaySound("ingame_cherry-loading", position, 0, 0.5f);
    }

    /// <summary>
    /// The delayed path counts no combo trigger and calls the base with colour NONE and a score
    /// modifier of 1.
    /// </summary>
    public override void DelayedDestruct()
    {
        if (thisisdestroyed) return;
        PlayExplosionSound(transform.position);
        DestructionHelper.ExplodeSurroundingObjects(this, currentTile);
        base.Destruct(M3Color.NONE, 1);
    }

    public override bool CanMerge()
    {
        return false;
    }
}

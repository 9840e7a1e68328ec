/*
 * Runs the special combos that fire when two swapped tiles hold at least one special piece.
 * CreateCombo tests the pair of piece types in a fixed order, and the first match calls SetUpCombo
 * and starts one coroutine on the Match3Grid instance. Each coroutine slides the swapped piece
 * onto the target with BasicMerge, waits out a charge effect, then hits tiles either directly
 * through DestructionHelper or through color bomb rays whose finish callbacks hit each struck
 * tile. SetUpCombo raises Match3Grid.Instance.GridActions, and CloseCombo, or the end of
 * ExplodingAndExplodingCombo, lowers it again; the ray coroutines hold one extra count while rays
 * are launched. Static counters shared by all combos rotate the laser sound variants and throttle
 * combo sounds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

/// <summary>
/// Module for the combos. This module contains all the special combos.
/// </summary>
public static partial class ComboHelper
{
    private const string TemporaryObjectName = "specialCombo";
    /// <summary>
    /// Time.time of the last sound PlayComboSound let through; requests within 0.15 s after it are
    /// dropped. It is static, so one value is shared by every caller.
    /// </summary>
    public static float LastComboSound = 0f;

    /// <summary>
    /// Next variant number for LaserHitSound, kept in the range 1 to 5 and shared by every combo,
    /// so consecutive hits step through variants _1 to _5 and wrap.
    /// </summary>
    public static int curLaserHitSoundIndex = 1;
    /// <summary>
    /// Next variant number for LaserSound, cycling 1 to 5 independently of the hit sound counter.
    /// </summary>
    public static int curLaserSoundIndex = 1;

    /// <summary>
    /// Main combo function. This function determines which type of combo it will be
    /// and calls a coroutine that handles the amount of time needed.
    /// </summary>
    /// <param name="from">Tile the player swapped from</param>
    /// <param name="to">Tile the combo happened on</param>
    /// <returns>Whether a combo happened</returns>
    public static bool CreateCombo(M3BaseTile from, M3BaseTile to)
    {
        #region color bomb and normal
        // Branches are tried in this order and each returns at once, so a pair that satisfies
        // several tests runs only the earliest one; moving a block changes which coroutine such a
        // pair gets.
        bool fromIsColorBomb = from.currentObject is ColorBomb;
        bool toIsColorBomb = to.currentObject is ColorBomb;
        bool fromIsNoSpecialObject = from.currentObject.SpecialObject == SpecialObjectType.NONE;
        bool toIsNoSpecialObject = to.currentObject.SpecialObject == SpecialObjectType.NONE;
        // True when either piece has SpecialObject NONE; together with loneIsColorBomb this
        // selects a color bomb paired with a plain piece, and this test runs before every other
        // pairing.
        bool loneIsNormal = fromIsNoSpecialObject || toIsNoSpecialObject;
        bool loneIsColorBomb = fromIsColorBomb || toIsColorBomb;
        if (loneIsColorBomb && loneIsNormal)
        {
            // SetUpCombo runs before the coroutine starts, so both pieces are flagged and
            // GridActions is raised before the combo's first frame. The coroutine is hosted on
            // Match3Grid.Instance because a static class has no MonoBehaviour to run it.
            SetUpCombo(from, to);
            Match3Grid.Instance.StartCoroutine(ColorBombAndNormalCombo(from, to));
            return true;
        }
        #endregion

        #region line blast and line blast
        bool fromIsLineBlast = from.currentObject is LineBlast;
        bool toIsLineBlast = to.currentObject is LineBlast;
        if (fromIsLineBlast && toIsLineBlast)
        {
            SetUpCombo(from, to);
            Match3Grid.Instance.StartCoroutine(LineBlastAndLineBlastCombo(from, to));
            return true;
        }
        #endregion

        #region linebast and exploding
        bool loneIsLineBlast = fromIsLineBlast || toIsLineBlast;
        bool fromIsExploding = from.currentObject is Exploding;
        bool toIsExploding = to.currentObject is Exploding;
        bool loneIsExploding = fromIsExploding || toIsExploding;
        if (loneIsLineBlast && loneIsExploding)
        {
            SetUpCombo(from, to);
            Match3Grid.Instance.StartCoroutine(LineBlastAndExplodingCombo(from, to));
            return true;
        }
        #endregion

        #region line blast and color bomb
        if (loneIsLineBlast && loneIsColorBomb)
        {
            SetUpCombo(from, to);
            Match3Grid.Instance.StartCoroutine(LineBlastAndColorBomb(from, to));
            return true;
        }
        #endregion

        #region exploding and exploding
        // Same type tests as fromIsExploding and toIsExploding; this branch needs both pieces to
        // be Exploding.
        bool fromIsBomb = from.currentObject is Exploding;
        bool toIsBomb = to.currentObject is Exploding;
        if (fromIsBomb && toIsBomb)
        {
            SetUpCombo(from, to);
            Match3Grid.Instance.StartCoroutine(ExplodingAndExplodingCombo(from, to));
            return true;
        }
        #endregion

        #region exploding and colorbomb
        if (loneIsExploding && loneIsColorBomb)
        {
            SetUpCombo(from, to);
            Match3Grid.Instance.StartCoroutine(ExplodingAndColorBombCombo(from, to));
            return true;
        }
        #endregion

        #region colorbombandcolorbomb
        if (fromIsColorBomb && toIsColorBomb)
        {
            SetUpCombo(from, to);
            Match3Grid.Instance.StartCoroutine(ColorBombComboAndColorBombCombo(from, to));
            return true;
        }
        #endregion



        #region xblast and colorbomb
        // True when either piece is an XBlast. With a color bomb it gets its own coroutine; with a
        // line blast, an Exploding piece or another XBlast, the three branches below all start
        // XBlastAndOtherCombo.
        bool hasXBlast = from.currentObject is XBlast || to.currentObject is XBlast;
        if (hasXBlast && loneIsColorBomb)
        {
            SetUpCombo(from, to);
            Match3Grid.Instance.StartCoroutine(XBlastAndColorBombCombo(from, to));
            return true;
        }

        if (hasXBlast && loneIsLineBlast)
        {
            SetUpCombo(from, to);
            Match3Grid.Instance.StartCoroutine(XBlastAndOtherCombo(from, to));
            return true;
        }

        if (hasXBlast && loneIsExploding)
        {
            SetUpCombo(from, to);
            Match3Grid.Instance.StartCoroutine(XBlastAndOtherCombo(from, to));
            return true;
        }

        bool fromIsXBlast = from.currentObject is XBlast;
        bool toIsXBlast = to.currentObject is XBlast;
        if (fromIsXBlast && toIsXBlast)
        {
            SetUpCombo(from, to);
            Match3Grid.Instance.StartCoroutine(XBlastAndOtherCombo(from, to));
            return true;
        }
        #endregion

        // No pairing matched: nothing was flagged or started and GridActions is unchanged.
        return false;
    }

    #region Coroutines for each type of combo (specified by coroutine name)
    private static IEnumerator LineBlastAndExplodingCombo(M3BaseTile from, M3BaseTile to)
    {
        // Timeline: 0.15 s merge, 1 s charge, damage, 0.2 s, line particles, 1.5 s, then
        // CloseCombo, about 2.85 s in all with GridActions raised.
        BasicMerge(from, to);

        yield return new WaitForSeconds(0.15f);

        GameObject charge = CFX_SpawnSystem.GetNextObject("blastCharge");
        CBAudioManager.Instance.PlaySound("ingame_striped-cherry", to.transform.position);

        // The effect is offset 5 units along negative z; every effect and ray start in this file
        // uses the same offset from the tile.
        charge.transform.position = to.transform.position + Vector3.back * 5;

        yield return new WaitForSeconds(1f);

        // Both pieces are hidden before the blast, but their objects stay on the tiles until
        // CloseCombo calls DestructionFinished on them.
        from.currentObject.graphics.SetActive(false);
        to.currentObject.graphics.SetActive(false);
        charge.SetActive(false);

        // Damage is dealt here on the tiles from GetXAndYTilesThreeTilesWide, and the
        // four-direction particles follow 0.2 s later, so the visual trails the hit.
        List<M3BaseTile> tiles1 = GridExtensions.GetXAndYTilesThreeTilesWide(Match3Grid.Instance.grid, to.gridX, to.gridY);
        DestructionHelper.BlastTiles(to.currentObject, tiles1, from.currentObject);

        yield return new WaitForSeconds(0.2f);

        List<Vector3> blastDirections = new List<Vector3>()
        {
            Vector2.right,
            -Vector2.right,
            Vector2.up,
            -Vector2.up,
        };

        EffectsHelper.VisualLineBlast(to.transform.position, blastDirections, "StripeCherryBombParticles", 15f, 5f);

        yield return new WaitForSeconds(1.5f);

        CloseCombo(from, to);
    }

    private static IEnumerator XBlastAndOtherCombo(M3BaseTile from, M3BaseTile to)
    {
        BasicMerge(from, to);

        yield return new WaitForSeconds(0.15f);

        GameObject charge = CFX_SpawnSystem.GetNextObject("blastCharge");
        CBAudioManager.Instance.PlaySound("ingame_x-candy-cmb", to.transform.position);

        charge.transform.position = to.transform.position + Vector3.back * 5;

        yield return new WaitForSeconds(1f);

        // Targets are both diagonals plus the full row and column through the target; note
        // GetXTiles takes gridY before gridX here. The three lists are appended without removing
        // repeats, so BlastTiles gets whatever overlap the helpers return.
        List<M3BaseTile> tiles = GridExtensions.GetDiagonals(Match3Grid.Instance.grid, to.gridX, to.gridY);
        tiles.AddRange(GridExtensions.GetXTiles(Match3Grid.Instance.grid, to.gridY, to.gridX));
        tiles.AddRange(GridExtensions.GetYTiles(Match3Grid.Instance.grid, to.gridX, to.gridY));

        DestructionHelper.BlastTiles(to.currentObject, tiles, from.currentObject);

        // Eight directions, four diagonals written with 0.5 components plus the four axes,
        // matching the tile sets blasted above.
        List<Vector3> blastDirections = new List<Vector3>()
        {
            new Vector2(0.5f, 0.5f),
            new Vector2(-0.5f, 0.5f),
            new Vector2(0.5f, -0.5f),
            new Vector2(-0.5f, -0.5f),
            Vector3.right,
            -Vector3.right,
            Vector2.up,
            -Vector2.up,
        };

        // Unlike LineBlastAndExplodingCombo there is no wait after the damage: charge off, camera
        // shake, blast effect and CloseCombo all happen in the same frame, about 1.15 s after the
        // swap.
        charge.SetActive(false);

        // Requires an Animator on Camera.main that has a camerashake_small trigger.
        Animator anim = Camera.main.GetComponent<Animator>();
        anim.SetTrigger("camerashake_small");

        GameObject blast = CFX_SpawnSystem.GetNextObject("blast");
        blast.transform.position = to.transform.position;
        EffectsHelper.VisualLineBlast(to.transform.position, blastDirections, "LineBlastParticle", 40f, 2.5f);

        CloseCombo(from, to);
    }

    private static IEnumerator LineBlastAndLineBlastCombo(M3BaseTile from, M3BaseTile to)
    {
        BasicMerge(from, to);

        yield return new WaitForSeconds(0.15f);

        CBAudioManager.Instance.PlaySound("ingame_striped-striped", to.transform.position);

        GameObject charge = CFX_SpawnSystem.GetNextObject("blastCharge");

        charge.transform.position = to.transform.position + Vector3.back * 5;

        yield return new WaitForSeconds(1f);

        // Whole row at gridY and whole column at gridX through the target; the to piece is passed
        // as both source arguments of BlastTiles.
        List<M3BaseTile> tiles = GridExtensions.GetXTiles(Match3Grid.Instance.grid, to.gridY);
        tiles.AddRange(GridExtensions.GetYTiles(Match3Grid.Instance.grid, to.gridX));

        DestructionHelper.BlastTiles(to.currentObject, tiles, to.currentObject);

        List<Vector3> blastDirections = new List<Vector3>()
        {
            Vector2.right,
            -Vector2.right,
            Vector2.up,
            -Vector2.up,
        };

        EffectsHelper.VisualLineBlast(to.transform.position, blastDirections, "LineBlastParticle", 40f, 2.5f);

        // CloseCombo runs before the charge effect is turned off, but both happen in the same
        // frame.
        CloseCombo(from, to);

        charge.SetActive(false);
    }

    private static IEnumerator ColorBombAndNormalCombo(M3BaseTile from, M3BaseTile to)
    {
        BasicMerge(from, to);

        yield return new WaitForSeconds(0.15f);

        CBAudioManager.Instance.PlaySound("ingame_rainbow", to.transform.position);

        GameObject charge = CFX_SpawnSystem.GetNextObject("RainbowColormatchParticle");
        charge.transform.position = to.transform.position + Vector3.back * 5;

        yield return new WaitForSeconds(1f);

        // Picks the plain piece: from if its special type is NONE, otherwise to. Its color decides
        // which pieces are hit and which ray prefab is used.
        M3BaseTile normalTile = (from.currentObject.SpecialObject == SpecialObjectType.NONE) ? from : to;

        // FindObjectsToDestruct filters only by color, so the list can hold null tiles and pieces
        // already flagged destroyed; the loop skips nulls and the plain piece's own tile.
        List<M3BaseTile> tiles = FindObjectsToDestruct(normalTile.currentObject.color);

        GameObject effectPrefab = GameLibrary.Instance.GameObjects[GetColorBombRayFromColor(normalTile.currentObject.color)];

        // Extra GridActions count held while rays are launched, on top of the one from SetUpCombo;
        // it is released after the loop plus a 0.45 s tail, which exceeds the 0.4 value passed to
        // each ColorBombRay call.
        Match3Grid.Instance.GridActions++;

        foreach (M3BaseTile t in tiles)
        {
            if (t == null || t == normalTile)
            {
                continue;
            }

            // One ray instance per target, started at the combo tile and aimed at the target, with
            // OnNormalComboRayFinished as the callback that receives the target tile. Rays start
            // 0.05 s apart, so 20 targets take 1 s to launch.
            GameObject ray = (GameObject)GameObject.Instantiate(effectPrefab, to.transform.position + Vector3.back * 5, Quaternion.identity);
            EffectsHelper.Instance.ColorBombRay(ray, ray.transform.position, t.transform.position + Vector3.back * 5, 0.4f, t, OnNormalComboRayFinished);
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(0.45f);

        Match3Grid.Instance.GridActions--;

        charge.SetActive(false);

        CloseCombo(from, to);

    }

    public static string GetColorBombRayFromColor(M3Color c)
    {
        // Maps the six ray colors to GameLibrary keys; any other value, such as NONE or WILDCARD,
        // logs an error and returns null.
        switch (c)
        {
            case M3Color.BLUE:
                return "colorbombBlue";
            case M3Color.RED:
                return "colorbombRed";
            case M3Color.GREEN:
                return "colorbombGreen";
            case M3Color.ORANGE:
                return "colorbombOrange";
            case M3Color.PURPLE:
                return "colorbombPurple";
            case M3Color.YELLOW:
                return "colorbombYellow";
            default:
                Debug.LogError("Invalid colorbomb color!");
                break;
        }
        return null;
    }




    public static void OnNormalComboRayFinished(M3BaseTile t)
    {
        // Unity objects compare false when null or destroyed, so a tile removed since the ray was
        // launched is ignored.
        if (!t)
            return;

        LaserHitSound(t.transform.position);

        List<M3BaseTile> neighbours = Match3Grid.Instance.grid.GetNeighbours(t);

        foreach (M3BaseTile n in neighbours)
        {
            if (n == null)
                continue;

            Vector3 dir = (n.transform.position - t.transform.position).normalized;
            // Pushes each neighbour outward along the unit direction from the hit tile, scaled by
            // 0.27, with zero delay.
            ImpactGravityManager.Instance.AddImpact(n, dir * 0.27f, 0.0f, 0.3f, 3, false);
        }

        // Hit amount is the current combo modifier but at least 1: a modifier of 0 gives 1, a
        // modifier of 3 gives 3.
        int amount = Mathf.Max(ScoreManager.Instance.CurrentComboModifier, 1);

        // The tile is hit with its own piece's color, and only while it still holds a piece.
        if (t.currentObject)
            t.OnHit(t.currentObject.color, amount);
    }


    public static void OnHorizontalLineBlastComboRayFinished(M3BaseTile t)
    {
        if (!t)
            return;

        LaserHitSound(t.transform.position);

        GameObject blast = CFX_SpawnSystem.GetNextObject("BlastTwoLine");
        blast.transform.position = t.transform.position + Vector3.back * 5;
        // The horizontal variant turns the two-line effect 90 degrees about z; the vertical
        // callback leaves it unrotated.
        blast.transform.localEulerAngles = Vector3.forward * 90f;

        // TriggerMiniHorizontal picks its tiles with the grid's GetSurroundingYTiles around the
        // piece.
        if (t.currentObject)
            TriggerMiniHorizontal(t.currentObject);
    }

    public static void OnVerticalLineBlastComboRayFinished(M3BaseTile t)
    {
        if (!t)
            return;

        LaserHitSound(t.transform.position);

        GameObject blast = CFX_SpawnSystem.GetNextObject("BlastTwoLine");
        blast.transform.position = t.transform.position + Vector3.back * 5;
        blast.transform.localEulerAngles = Vector3.zero;

        // TriggerMiniVertical picks its tiles with the grid's GetSurroundingXTiles around the
        // piece.
        if (t.currentObject)
            TriggerMiniVertical(t.currentObject);
    }

    public static void OnXBlastComboRayFinished(M3BaseTile t)
    {
        if (!t)
            return;

        LaserHitSound(t.transform.position);

        GameObject blast = CFX_SpawnSystem.GetNextObject("BlastPlus");
        blast.transform.position = t.transform.position + Vector3.back * 5;
        // BlastPlus is turned 45 degrees for the diagonal mini blast, while the exploding callback
        // uses the same effect unrotated.
        blast.transform.localEulerAngles = Vector3.forward * 45f;

        if (t.currentObject)
            TriggerMiniXBlast(t.currentObject);
    }

    public static void OnExplodingComboRayFinished(M3BaseTile t)
    {
        if (!t)
            return;

        LaserHitSound(t.transform.position);

        GameObject blast = CFX_SpawnSystem.GetNextObject("BlastPlus");
        blast.transform.position = t.transform.position + Vector3.back * 5;
        blast.transform.localEulerAngles = Vector3.zero;

        // TriggerMiniExpoding hits the tiles from GetSurroundingXAndYTiles around the piece.
        if (t.currentObject)
            TriggerMiniExpoding(t.currentObject);
    }

    private static IEnumerator ExplodingAndExplodingCombo(M3BaseTile from, M3BaseTile to)
    {
        BasicMerge(from, to);

        yield return new WaitForSeconds(0.15f);

        GameObject charge = CFX_SpawnSystem.GetNextObject("blastCharge");
        CBAudioManager.Instance.PlaySound("ingame_cherry-cherry", to.transform.position);

        charge.transform.position = to.transform.position + Vector3.back * 5;

        // Longer charge than the other combos: 1.2 s instead of 1 s.
        yield return new WaitForSeconds(1.2f);

        // Pulse animator controller loaded from Resources and assigned to both replacement candies
        // below.
        RuntimeAnimatorController a = (RuntimeAnimatorController)Resources.Load("animations/CandyPulseControler");
        GameObject blast = CFX_SpawnSystem.GetNextObject("blast_large");

        Animator anim = Camera.main.GetComponent<Animator>();
        anim.SetTrigger("camerashake");

        blast.transform.position = to.transform.position;

        // Force effect
        int c = 0;
        // Force rings: c counts the tile groups from GetFromOrigin in order, strength is 4 / c and
        // delay is (c - 2) * 0.1. Group 1 gets strength 4 and delay -0.1, group 2 gets 2 and 0,
        // group 3 about 1.33 and 0.1, so farther groups are pushed later and more weakly.
        foreach (List<M3BaseTile> tiles in Match3Grid.Instance.grid.GetSurroundingTiles(to, 4).GetFromOrigin(to))
        {
            c++;
            float strength = 4f / (float)c;
            float delay = ((float)c - 2f) * 0.1f;

            foreach (M3BaseTile t in tiles)
            {
                // Direction runs from the to piece's transform to each tile's grid position,
                // normalised.
                Vector3 direction = (Match3Grid.Instance.GetPositionFromTile(t) - to.currentObject.transform.position).normalized;
                ImpactGravityManager.Instance.AddImpact(t, direction * strength, delay, 0.3f, 4, false);
            }
        }

        // Scoring.
        int count = 0;
        // Scoring area is GetSurroundingTiles with 2; count includes the two combo pieces, while
        // only other pieces receive OnHit with a 0 amount.
        foreach (M3BaseTile t in Match3Grid.Instance.grid.GetSurroundingTiles(to, 2))
        {
            if (t.currentObject == null)
                continue;

            count++;

            if (t.currentObject != from.currentObject && t.currentObject != to.currentObject)
            {
                t.OnHit(to.currentObject.color, 0f);
            }
        }

        charge.SetActive(false);
        // Score is BaseScore * 2 * count; with BaseScore 10 and 12 occupied tiles that is 240.
        ScoreManager.Instance.AddScore(ScoreManager.Instance.BaseScore * 2 * count, to.transform.localPosition);

        // Replacement name is the color enum's name lowercased plus _candy, so RED gives
        // red_candy. from.currentObject must be read for its color here, before AssignTile
        // replaces it.
        string newNameFrom = from.currentObject.color.ToString() + "_candy";
        newNameFrom = newNameFrom.ToLower();
        M3BaseObject newFrom = CandyBanditGame.Instance.GetGenerator().GetObject(newNameFrom);
        GameObject obFrom = newFrom.GetComponentInChildren<SpriteRenderer>().gameObject;

        Animator animFrom = obFrom.GetOrAddComponent<Animator>();
        animFrom.runtimeAnimatorController = a;

        // The new candy is flagged matched, scheduled for destruction and renamed before
        // AssignTile spawns it, and the old piece gets DestructionFinished first.
        newFrom.gotMatched = true;
        newFrom.ScheduledForDestruct = true;
        newFrom.name = "exploding";
        from.currentObject.DestructionFinished();
        Match3Grid.Instance.AssignTile(from, newFrom, AssignAction.SPAWN, 0.5f);

        // Same steps for the target tile, again reading the old piece's color before it is
        // replaced.
        string newNameTo = to.currentObject.color.ToString() + "_candy";
        newNameTo = newNameTo.ToLower();
        M3BaseObject newTo = CandyBanditGame.Instance.GetGenerator().GetObject(newNameTo);
        GameObject obTo = newTo.GetComponentInChildren<SpriteRenderer>().gameObject;

        Animator animTo = obTo.GetOrAddComponent<Animator>();
        animTo.runtimeAnimatorController = a;

        newTo.gotMatched = true;
        newTo.ScheduledForDestruct = true;
        newTo.name = "exploding";
        to.currentObject.DestructionFinished();
        Match3Grid.Instance.AssignTile(to, newTo, AssignAction.SPAWN, 0.5f);

        // This coroutine ends without CloseCombo; this decrement balances the one from SetUpCombo,
        // and the old pieces were finished by the DestructionFinished calls above.
        Match3Grid.Instance.GridActions--;
    }

    private static void LaserHitSound(Vector3 position)
    {
        // Plays the current variant, then advances; after _5 the index reaches 6 and resets to 1,
        // so the sixth hit plays _1 again.
        CBAudioManager.Instance.PlaySound("ingame_rainbow-laser-hit_" + curLaserHitSoundIndex, position);
        curLaserHitSoundIndex++;

        if (curLaserHitSoundIndex > 5)
            curLaserHitSoundIndex = 1;
    }

    public static void LaserSound(Vector3 position)
    {
        // Same rotation as LaserHitSound but with its own counter, so laser and hit sounds cycle
        // independently.
        CBAudioManager.Instance.PlaySound("ingame_rainbow-laser_" + curLaserSoundIndex, position);
        curLaserSoundIndex++;

        if (curLaserSoundIndex > 5)
            curLaserSoundIndex = 1;
    }

    private static IEnumerator LineBlastAndColorBomb(M3BaseTile from, M3BaseTile to)
    {
        BasicMerge(from, to);

        yield return new WaitForSeconds(0.15f);

        GameObject charge = CFX_SpawnSystem.GetNextObject("RainbowColormatchParticle");
        CBAudioManager.Instance.PlaySound("ingame_striped-rainbow", to.transform.position);

        charge.transform.position = to.transform.position + Vector3.back * 5;

        yield return new WaitForSeconds(1f);

        // The line blast piece supplies both the searched color and the choice between horizontal
        // (clearX) and vertical mini blasts; the color bomb's own color is not used.
        M3BaseTile temp = (from.currentObject is LineBlast) ? from : to;
        LineBlast lineBlast = temp.currentObject.GetComponent<LineBlast>();
        // FindTilesByObject drops pieces flagged thisisdestroyed, so the two combo pieces, flagged
        // by SetUpCombo, are not targeted.
        List<M3BaseTile> rayImpactTiles = FindTilesByObject(temp.currentObject);

        GameObject prefab = GameLibrary.Instance.GameObjects[GetColorBombRayFromColor(temp.currentObject.color)];

        Match3Grid.Instance.GridActions++;

        foreach (M3BaseTile t in rayImpactTiles)
        {
            if (t == null)
                continue;

            GameObject ray = (GameObject)GameObject.Instantiate(prefab, to.transform.position + Vector3.back * 5, Quaternion.identity);

            if (lineBlast.clearX)
            {
                EffectsHelper.Instance.ColorBombRay(ray, ray.transform.position, t.transform.position + Vector3.back * 5, 0.4f, t, OnHorizontalLineBlastComboRayFinished);
            }
            else
            {
                EffectsHelper.Instance.ColorBombRay(ray, ray.transform.position, t.transform.position + Vector3.back * 5, 0.4f, t, OnVerticalLineBlastComboRayFinished);
            }

            // Rays start 0.1 s apart here, against 0.05 s for the plain combo and 0.15 s for the
            // exploding and X variants.
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.4f);

        Match3Grid.Instance.GridActions--;

        charge.SetActive(false);

        CloseCombo(from, to);

    }

    private static IEnumerator ExplodingAndColorBombCombo(M3BaseTile from, M3BaseTile to)
    {
        BasicMerge(from, to);

        yield return new WaitForSeconds(0.15f);

        GameObject charge = CFX_SpawnSystem.GetNextObject("RainbowColormatchParticle");
        CBAudioManager.Instance.PlaySound("ingame_cherry-rainbow", to.transform.position);

        charge.transform.position = to.transform.position + Vector3.back * 5;

        yield return new WaitForSeconds(1f);

        // The Exploding piece supplies the color; each struck tile gets the mini cross blast from
        // OnExplodingComboRayFinished.
        M3BaseTile temp = (from.currentObject is Exploding) ? from : to;
        List<M3BaseTile> rayImpactTiles = FindTilesByObject(temp.currentObject);

        GameObject prefab = GameLibrary.Instance.GameObjects[GetColorBombRayFromColor(temp.currentObject.color)];

        Match3Grid.Instance.GridActions++;

        foreach (M3BaseTile t in rayImpactTiles)
        {
            if (t == null)
                continue;

            GameObject ray = (GameObject)GameObject.Instantiate(prefab, to.transform.position + Vector3.back * 5, Quaternion.identity);
            EffectsHelper.Instance.ColorBombRay(ray, ray.transform.position, t.transform.position + Vector3.back * 5, 0.4f, t, OnExplodingComboRayFinished);
            yield return new WaitForSeconds(0.15f);
        }

        yield return new WaitForSeconds(0.4f);

        Match3Grid.Instance.GridActions--;

        charge.SetActive(false);

        CloseCombo(from, to);
    }

    private static IEnumerator XBlastAndColorBombCombo(M3BaseTile from, M3BaseTile to)
    {
        BasicMerge(from, to);

        yield return new WaitForSeconds(0.15f);

        GameObject charge = CFX_SpawnSystem.GetNextObject("RainbowColormatchParticle");
        CBAudioManager.Instance.PlaySound("ingame_x-candy-rainbow", to.transform.position);

        charge.transform.position = to.transform.position + Vector3.back * 5;

        yield return new WaitForSeconds(1f);

        // The XBlast piece supplies the color; each struck tile gets the diagonal mini blast from
        // OnXBlastComboRayFinished.
        M3BaseTile temp = (from.currentObject is XBlast) ? from : to;
        List<M3BaseTile> rayImpactTiles = FindTilesByObject(temp.currentObject);

        GameObject prefab = GameLibrary.Instance.GameObjects[GetColorBombRayFromColor(temp.currentObject.color)];

        Match3Grid.Instance.GridActions++;

        foreach (M3BaseTile t in rayImpactTiles)
        {
            if (t == null)
                continue;

            GameObject ray = (GameObject)GameObject.Instantiate(prefab, to.transform.position + Vector3.back * 5, Quaternion.identity);
            EffectsHelper.Instance.ColorBombRay(ray, ray.transform.position, t.transform.position + Vector3.back * 5, 0.4f, t, OnXBlastComboRayFinished);
            yield return new WaitForSeconds(0.15f);
        }

        yield return new WaitForSeconds(0.4f);

        Match3Grid.Instance.GridActions--;

        charge.SetActive(false);

        CloseCombo(from, to);

    }

    private static IEnumerator ColorBombComboAndColorBombCombo(M3BaseTile from, M3BaseTile to)
    {
        BasicMerge(from, to);

        yield return new WaitForSeconds(0.15f);

        GameObject charge = CFX_SpawnSystem.GetNextObject("RainbowColormatchParticle");
        CBAudioManager.Instance.PlaySound("ingame_rainbow-rainbow", to.transform.position);

        charge.transform.position = to.transform.position + Vector3.back * 5;

        yield return new WaitForSeconds(1f);

        // Every object on the board, one color after the other
        List<M3BaseTile> rayImpactTiles = Match3Grid.Instance.grid.ToTileList()
            .Where(t => t != from && t != to && t.currentObject != null && !t.currentObject.thisisdestroyed).ToList();

        Match3Grid.Instance.GridActions++;

        // Targets are grouped by color and each group fires together, one wave every 0.15 s, so
        // four colors take 0.6 s before the 0.45 s tail. GroupBy keeps the order in which colors
        // first appear in the tile list.
        foreach (var colorTiles in rayImpactTiles.GroupBy(t => t.currentObject.color))
        {
            foreach (M3BaseTile t in colorTiles)
            {
                // NONE and WILDCARD have no ray prefab, so those tiles are hit at once with no ray
                // effect.
                if (colorTiles.Key == M3Color.NONE || colorTiles.Key == M3Color.WILDCARD)
                {
                    OnNormalComboRayFinished(t);
                    continue;
                }

                GameObject prefab = GameLibrary.Instance.GameObjects[GetColorBombRayFromColor(colorTiles.Key)];
                GameObject ray = (GameObject)GameObject.Instantiate(prefab, to.transform.position + Vector3.back * 5, Quaternion.identity);
                EffectsHelper.Instance.ColorBombRay(ray, ray.transform.position, t.transform.position + Vector3.back * 5, 0.4f, t, OnNormalComboRayFinished);
            }
            yield return new WaitForSeconds(0.15f);
        }

        yield return new WaitForSeconds(0.45f);

        Match3Grid.Instance.GridActions--;

        charge.SetActive(false);

        CloseCombo(from, to);
    }
    #endregion

    /*// <<<<< START OF COMBO LOGIC >>>>> //*/

    #region Combo functions

    /// <summary>
    /// Generic function to get tiles with the same object as obj
    /// </summary>
    /// <param name="obj">Object</param>
    /// <returns>List of tiles with the same object</returns>
    private static List<M3BaseTile> FindTilesByObject(M3BaseObject obj)
    {
        // Scans every M3BaseObject under the grid's object container, keeping those with obj's
        // color that are not flagged destroyed and still sit on a tile, then returns their tiles.
        List<M3BaseObject> objscsontheslider = Match3Grid.Instance.objectContainer.GetComponentsInChildren<M3BaseObject>()
            .Where(x => x.color == obj.color
            && x.thisisdestroyed == false
            && x.currentTile != null)
            .ToList();

        return objscsontheslider.Select(o => o.currentTile).ToList();
    }

    /// <summary>
    /// Function to find all objects that can be affected by the color bomb effe
    /// </summary>
    private static List<M3BaseTile> FindObjectsToDestruct(M3Color color)
    {
        // Only color is checked here, unlike FindTilesByObject, so the result can contain null
        // tiles and tiles of flagged pieces.
        List<M3BaseObject> objscsontheslider = Match3Grid.Instance.objectContainer.GetComponentsInChildren<M3BaseObject>()
            .Where(x => x.color == color)
            .ToList();

        return objscsontheslider.Select(o => o.currentTile).ToList();
    }

    /// <summary>
    /// Function to call before starting a combo.
    /// </summary>
    public static void SetUpCombo(M3BaseTile from, M3BaseTile to)
    {
        // Both pieces get isAnimating, thisisdestroyed and gotMatched, so searches that filter on
        // thisisdestroyed skip them. The GridActions increment must be matched by exactly one
        // decrement when the combo ends.
        from.currentObject.isAnimating = true;
        to.currentObject.isAnimating = true;
        from.currentObject.thisisdestroyed = true;
        to.currentObject.thisisdestroyed = true;
        from.currentObject.gotMatched = true;
        to.currentObject.gotMatched = true;
        Match3Grid.Instance.GridActions++;
    }

    /// <summary>
    /// Function to call after combo is done. It clears and set the tiles to their new state after
    /// combo is done visually.
    /// </summary>
    public static void CloseCombo(M3BaseTile from, M3BaseTile to)
    {
        from.currentObject.isAnimating = false;
        to.currentObject.isAnimating = false;

        // ObjectDestroyed is a delegate that may have no subscribers, so it is only invoked when
        // set, once per piece with 1f.
        if (Match3Grid.Instance.ObjectDestroyed != null)
        {
            Match3Grid.Instance.ObjectDestroyed(from.currentObject, 1f);
            Match3Grid.Instance.ObjectDestroyed(to.currentObject, 1f);
        }

        from.currentObject.DestructionFinished();
        to.currentObject.DestructionFinished();

        // After both pieces are finished, the target tile is hit with NONE and -1.
        to.OnHit(M3Color.NONE, -1f);

        // Releases the count taken in SetUpCombo.
        Match3Grid.Instance.GridActions--;
    }
    #endregion

    #region Effects

    /// <summary>
    /// Helper methodto re animate the objects so that the 'from'
    /// is always ontop of the depth layer
    /// </summary>
    private static void BasicMerge(M3BaseTile fromTile, M3BaseTile toTile)
    {
        M3BaseObject from = fromTile.currentObject;
        M3BaseObject to = toTile.currentObject;
        // The from piece draws in front, so it slides over the target piece, which is moved
        // behind.
        from.SetFrontDepth();
        to.SetBehindDepth();
        Vector3 position = Match3Grid.Instance.GetPositionFromGrid(toTile.gridX, toTile.gridY);

        // Tweens the from piece's local position over 0.2 s with ease-in to the target tile's grid
        // position; the 0.15 s wait that follows in each coroutine ends before this tween does.
        TweenPosition tm = TweenPosition.Begin(from.gameObject, 0.2f, position);
        tm.ignoreTimeScale = false;
        tm.from = from.transform.localPosition;
        tm.style = UITweener.Style.Once;
        tm.delay = 0f;
        tm.method = UITweener.Method.EaseIn;
    }

    private static void TriggerMiniExpoding(M3BaseObject obj)
    {
        // Each TriggerMini helper passes the piece, a neighbourhood from the grid, null and true
        // to BlastTiles; they differ only in which GetSurrounding query picks the tiles.
        List<M3BaseTile> tilesList = Match3Grid.Instance.grid.GetSurroundingXAndYTiles(obj.currentTile.gridX, obj.currentTile.gridY);
        DestructionHelper.BlastTiles(obj, tilesList, null, true);
    }

    private static void TriggerMiniXBlast(M3BaseObject obj)
    {
        List<M3BaseTile> tilesList = Match3Grid.Instance.grid.GetSurroundingDiagonals(obj.currentTile.gridX, obj.currentTile.gridY);
        DestructionHelper.BlastTiles(obj, tilesList, null, true);
    }

    private static void TriggerMiniVertical(M3BaseObject obj)
    {
        List<M3BaseTile> tilesList = Match3Grid.Instance.grid.GetSurroundingXTiles(obj.currentTile.gridX, obj.currentTile.gridY);
        DestructionHelper.BlastTiles(obj, tilesList, null, true);
    }

    private static void TriggerMiniHorizontal(M3BaseObject obj)
    {
        List<M3BaseTile> tilesList = Match3Grid.Instance.grid.GetSurroundingYTiles(obj.currentTile.gridX, obj.currentTile.gridY);
        DestructionHelper.BlastTiles(obj, tilesList, null, true);
    }
  
    public static void PlayComboSound(string soundName, Vector3 position, float randomPitchOffset = 0)
    {
        // With a sound at 10.00 s, a request at 10.10 s is dropped (10.00 > 9.95) and one at 10.20
        // s plays (10.00 > 10.05 is false).
        if (LastComboSound > Time.time - 0.15)
        {
            return;
        }
        // The time only updates when a sound plays, so requests arriving 0.1 s apart play every
        // other one.
        LastComboSound = Time.time;
        CBAudioManager.Instance.PlaySound(soundName, position, randomPitchOffset);
    }

#endregion
}

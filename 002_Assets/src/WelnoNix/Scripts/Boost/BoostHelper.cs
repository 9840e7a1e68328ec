using System.Collections;
using Assets.Account;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Applies boosters to the match-3 grid. Its state (swap selection, highlight effects, star flag)
/// is static and shared by every caller.
/// </summary>
public static class BoostHelper
{
    private static M3ObjectGenerator generator;


    private static List<GameObject> effects = new List<GameObject>();
    private static List<M3BaseTile> _tiles = new List<M3BaseTile>();
    private static bool starEffectFinished = false;
    /// <summary>
    /// True means the next swap tap starts a fresh selection.
    /// </summary>
    private static bool newTurn = true;


    /// <summary>
    /// Function that handels the boosts which the players uses ingame
    /// </summary>
    /// <param name="boostType"> indicates what boosttype the player has used</param>
    /// <param name="currentTile"> the tile the player tapped</param>
    public static void HandelIngameBoost(IngameBoosts boostType, M3BaseTile currentTile)
    {
        // A tap outside any tile cancels the pending boost.
        if (currentTile == null)
        {
            CBBoostManager.Instance.CancelBoost();
            return;
        }

        switch (boostType)
        {
            case IngameBoosts.None:
                break;

            case IngameBoosts.Tap:
                // Boost coroutines run on the grid instance, so they stop if that object is
                // disabled or destroyed.
                Match3Grid.Instance.StartCoroutine(ActivateTapBoost(currentTile));
                break;
            case IngameBoosts.Swap:
                ActivateSwapBoost(currentTile);
                break;
            case IngameBoosts.Cross:
                ActivateCrossBoost(currentTile);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Function that handels all boosts the player can use on prelevel phase
    /// </summary>
    /// <param name="boostType">indicates what boosttype the player has used</param>
    public static void HandelPreGameBoost(IngameBoosts boostType)
    {
        switch (boostType)
        {
            case IngameBoosts.None:
                break;
            case IngameBoosts.CherryBomb:
                Match3Grid.Instance.StartCoroutine(ActivateCherryBomb(boostType));
                break;
            case IngameBoosts.ColorBomb:
                Match3Grid.Instance.StartCoroutine(ActivateColorBomb(boostType));
                break;
            case IngameBoosts.TwoExtraMoves:
                Match3Grid.Instance.StartCoroutine(ActivateTwoExtraMoves(boostType));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Function used to add a cherry bomb to the grid before gameplay start
    /// </summary>
    /// <param name="boostType">indicates what boosters the player has activated</param>
    public static IEnumerator ActivateCherryBomb(IngameBoosts boostType)
    {
        // Pre-level boosts wait until the manager releases its hold, then keep the game paused for
        // the whole insertion.
        while (CBBoostManager.Instance.HoldPreGameBooster)
        {
            yield return null;
        }

        Match3Grid.Instance.PauseGame();
        var rndTail = GetRandomBaseTile();
        SweetDebug.Assert(rndTail != null, "rnd tail is null");

        yield return new WaitForSeconds(0.2f);

        CBAudioManager.Instance.PlaySound("booster_ingame-applybooster", 0f, 0.5f);
        // The boost is consumed here, before the star flight; the tile changes only after the
        // effect reports finished.
        Account.Instance.User.ConsumeBoost(boostType.Id());

        var from = UIIngame.Instance.PregameBoosterSpawnPoint;
        var controlPoint = Vector2.Lerp(new Vector2(1.0f, 0.4f), new Vector2(0.95f, 0.6f), Random.value);

        EffectsHelper.Instance.EndGameStarEffect("EndGameStar", from, rndTail.transform, controlPoint, 0.89f,
            OnStarEffectFinished, rndTail, "ingame_moves-flyingout_1");

        // starEffectFinished is one shared flag. It is reset right after use so the next pre-level
        // boost waits for its own effect.
        while (!starEffectFinished)
            yield return null;
        starEffectFinished = false;
        var specialObject = CandyBanditGame.Instance.GetGenerator().GetObject("Exploding");
        // The new special object takes the color of the object it replaces.
        specialObject.color = rndTail.currentObject.color;

        // The old object is finished before the tile is reassigned, so the tile holds only the new
        // object.
        rndTail.currentObject.DestructionFinished();
        Match3Grid.Instance.AssignTile(rndTail, specialObject, AssignAction.SPAWN);

        Match3Grid.Instance.UnPauseGame();
    }

    /// <summary>
    /// Function used to add a color bomb to the grid before gameplay start
    /// </summary>
    /// <param name="boostType">indicates what boosters the player has activated</param>
    public static IEnumerator ActivateColorBomb(IngameBoosts boostType)
    {
        while (CBBoostManager.Instance.HoldPreGameBooster)
        {
            yield return null;
        }

        Match3Grid.Instance.PauseGame();
        // On level number 14 the bomb goes only on a tile that has a yellow neighbour left, right,
        // above or below.
        var rndTail = Match3Grid.Instance.currentLevel.LevelNumber == 14
            ? GetRandomBaseTileWithYellowNighebor()
            : GetRandomBaseTile();

        yield return new WaitForSeconds(0.2f);

        CBAudioManager.Instance.PlaySound("booster_ingame-applybooster", 0f, 0.5f);
        Account.Instance.User.ConsumeBoost(boostType.Id());

        var from = UIIngame.Instance.PregameBoosterSpawnPoint;
        var controlPoint = Vector2.Lerp(new Vector2(1.0f, 0.4f), new Vector2(0.95f, 0.6f), Random.value);

        EffectsHelper.Instance.EndGameStarEffect("EndGameStar", from, rndTail.transform, controlPoint, 0.89f,
            OnStarEffectFinished, rndTail, "ingame_moves-flyingout_1");

        while (!starEffectFinished)
            yield return null;
        starEffectFinished = false;

        var specialObject = CandyBanditGame.Instance.GetGenerator().GetObject("ColorBomb");
        specialObject.color = rndTail.currentObject.color;

        rndTail.currentObject.DestructionFinished();
        Match3Grid.Instance.AssignTile(rndTail, specialObject, AssignAction.SPAWN);

        Match3Grid.Instance.UnPauseGame();
    }


    /// <summary>
    /// Callback passed to the effecthelper, set a variable to true telling the coroutine
    /// to resume. The tile passed in is the destination tile for the star flying
    /// </summary>
    private static void OnStarEffectFinished(M3BaseTile tile)
    {
        starEffectFinished = true;
    }

    /// <summary>
    /// Function used to add 2 extra moves to the player before gameplay start
    /// </summary>
    /// <param name="boostType">indicates what boosters the player has activated</param>
    public static IEnumerator ActivateTwoExtraMoves(IngameBoosts boostType)
    {
        while (CBBoostManager.Instance.HoldPreGameBooster)
        {
            yield return null;
        }
        Match3Grid.Instance.PauseGame();
        Account.Instance.User.ConsumeBoost(boostType.Id());
        yield return new WaitForSeconds(0.2f);
        // Adds the moves one at a time, 0.2 s apart: two calls of +1 give +2 in total.
        for (var i = 0; i < 2; ++i)
        {
            MovesManager.Instance.UpdateMovesLeft(1);
            yield return new WaitForSeconds(0.2f);
        }
        Match3Grid.Instance.UnPauseGame();
    }

    /// <summary>
    /// Function used to add a Xblast to the tile tapped by the player
    /// </summary>
    /// <param name="currentTile">the current tile that has been tapped</param>
    private static void ActivateXBlast(M3BaseTile currentTile)
    {
        PlaySound("booster_ingame-cross", currentTile.currentObject.transform.position);
        var tiles = Match3Grid.Instance.grid.GetDiagonals(currentTile.gridX, currentTile.gridY);

        // Blast the extra tiles
        DestructionHelper.BlastTiles(currentTile.currentObject, tiles, checkShake: true);

        CBBoostManager.Instance.UsedBoost();
    }

    /// <summary>
    /// Function used to add a tapped object to be pushed to the next line
    /// </summary>
    /// <param name="currentTile">the current tile the player tapped</param>
    private static IEnumerator ActivateTapBoost(M3BaseTile currentTile)
    {
        // Clearing BoostIsActive first stops another tap from starting the boost again while this
        // one plays.
        DeactivateBosterToAvoidSpam();
        // GridActions counts running boost actions; each increment here is matched by the
        // decrement at the end.
        Match3Grid.Instance.GridActions++;
        CBBoostManager.Instance.UsedBoost();
        var position = currentTile.currentObject.transform.position;

        //Spawning the Tapp effect
        var effect = CFX_SpawnSystem.GetNextObject("HammerBoosterParticles");
        // Offsets the particles 5 units along -z from the tapped object.
        effect.transform.position = position + Vector3.back * 5;

        PlaySound("booster_ingame-tapclub", position);
        yield return new WaitForSeconds(0.4f);

        currentTile.OnHit(currentTile.currentObject.color);

        Match3Grid.Instance.GridActions--;
        // Clearing this flag makes the grid check for matches again after the hit.
        Match3Grid.Instance.HasDoneMatchCheck = false;
    }

    /// <summary>
    /// Function used to add the tapped objects to be swaped with eachother
    /// </summary>
    /// <param name="currentTile">the current tile the player tapped</param>
    private static void ActivateSwapBoost(M3BaseTile currentTile)
    {
        // Tapping an empty tile cancels the swap boost.
        if (currentTile.currentObject == null)
        {
            CBBoostManager.Instance.CancelBoost();
            return;
        }

        // The selection restarts only after ClearSwapList has set newTurn; until then taps
        // accumulate in the shared list.
        if (newTurn)
        {
            _tiles = new List<M3BaseTile>();
        }

        newTurn = false;

        // Tapping the same tile twice cancels the boost instead of swapping a tile with itself.
        if (_tiles.Contains(currentTile))
        {
            CBBoostManager.Instance.CancelBoost();
        }
        else
        {
            _tiles.Add(currentTile);

            //add an effect as the "hint"
            if (_tiles.Count < 2)
            {
                AddSwapEffect(currentTile);
                if (TutorialManager.Instance.CurrentState is ThirtyThirdLevelTutorialSecondStateBFlow) {
                    TutorialManager.Instance.NextState();
                }
            }
            else
            {
                Match3Grid.Instance.StartCoroutine(SwapObjects(_tiles));
            }
        }
    }

    private static IEnumerator ActivateExchangeColorBoost(M3BaseTile currentTile)
    {
        DeactivateBosterToAvoidSpam();
        Match3Grid.Instance.GridActions++;
        // Boost should obviously not be used after use
        CBBoostManager.Instance.UsedBoost();
        if (generator == null)
        {
            generator = CandyBanditGame.Instance.GetGenerator();
        }
        var colors = new List<M3Color>()
                   {
                       M3Color.BLUE,
                       M3Color.GREEN,
                       M3Color.ORANGE,
                       M3Color.PURPLE,
                       M3Color.RED,
                       M3Color.YELLOW
                   };

        var tiles = new List<M3BaseTile> { currentTile };
        tiles.AddRange(GetOrderedTilesByColor(currentTile));
        // The current color is removed, so every recolored object changes color. Example: starting
        // from RED, each pick is one of the other five.
        colors.Remove(currentTile.currentObject.color);
        yield return new WaitForSeconds(0.2f);

        foreach (var m3BaseTile in tiles)
        {
            yield return new WaitForSeconds(0.1f);

            PlaySound("ingame_candy-falling_5", currentTile.currentObject.transform.position);
            var rndColor = colors[Random.Range(0, colors.Count)];
            m3BaseTile.currentObject.DestructionFinished();
            Match3Grid.Instance.AssignTile(m3BaseTile, generator.GetObject(rndColor), AssignAction.SPAWN);
        }

        yield return new WaitForSeconds(0.2f);

        Match3Grid.Instance.GridActions--;
    }

    private static IEnumerator SwapObjects(List<M3BaseTile> tiles)
    {
        DeactivateBosterToAvoidSpam();
        Match3Grid.Instance.GridActions++;
        // Boost should obviously not be used after use
        CBBoostManager.Instance.UsedBoost();
        // Both objects are captured before reassignment, because afterwards each tile holds the
        // other's object.
        var firstObj = tiles[0].currentObject;
        var secondObj = tiles[1].currentObject;

        AddSwapEffect(tiles[1]);

        yield return new WaitForSeconds(0.2f);

        var originalScale = firstObj.transform.localScale;

        //Destroy the object cool too, shrink all objects
        float t = 0;
        // t grows by 4 × deltaTime per frame, so the shrink and the later grow each last about
        // 0.25 s.
        while (t <= 1)
        {
            firstObj.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);
            secondObj.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);
            t += Time.deltaTime * 4;
            yield return null;
        }
        ClearEffects();

        PlaySound("ingame_swipe", tiles[1].currentObject.transform.position);

        //set the new objects
        Match3Grid.Instance.AssignTile(tiles[1], firstObj, AssignAction.SPAWN);
        yield return null;
        Match3Grid.Instance.AssignTile(tiles[0], secondObj, AssignAction.SPAWN);

        // Rescale them back up slowly, just for the cool effecsts
        t = 0;
        while (t <= 1)
        {
            firstObj.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
            secondObj.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
            t += Time.deltaTime * 4;
            yield return null;
        }
        // Boost should obviously not be used after use
        ClearBoost();
        Match3Grid.Instance.GridActions--;
        Match3Grid.Instance.HasDoneMatchCheck = false;
    }

    private static void AddSwapEffect(M3BaseTile tile)
    {
        PlaySound("booster_ingame-swap", tile.currentObject.transform.position);
        //adding the effect, currently just a umeric effect with a direction given
        var e = (GameObject)GameObject.Instantiate(Resources.Load("effects/SwapBoosterHighlight"), Vector3.zero, Quaternion.identity);
        // Parenting the highlight to the object makes it follow that object; the list lets
        // ClearEffects destroy it later.
        e.transform.parent = tile.currentObject.transform;
        e.transform.localPosition = new Vector3(0, 0, -0.35f);
        effects.Add(e);
    }

    private static void ActivateCrossBoost(M3BaseTile currentTile)
    {
        PlaySound("booster_ingame-cross", currentTile.currentObject.transform.position);
        // GetXTiles takes the row index and GetYTiles the column index; the tapped tile can appear
        // in both lists.
        var tiles = Match3Grid.Instance.grid.GetXTiles(currentTile.gridY);

        //append the Y tiles
        tiles.AddRange(Match3Grid.Instance.grid.GetYTiles(currentTile.gridX));

        var lineOverlays = new List<Vector3>
                         {
                             Vector2.right,
                             -Vector2.right,
                             Vector2.up,
                             -Vector2.up
                         };
        // Visual line blast.
        EffectsHelper.VisualLineBlast(currentTile.currentObject.transform.position, lineOverlays, "LineBlastParticle");

        // Blast the extra tiles
        DestructionHelper.BlastTiles(currentTile.currentObject, tiles, checkShake: true);

        CBBoostManager.Instance.UsedBoost();
    }

    // Called by ui, cancels or clears boost related stuff
    public static void ClearBoost()
    {
        if (effects != null)
        {
            ClearEffects();
        }
        if (_tiles != null)
        {
            ClearSwapList();
        }
    }

    private static void DeactivateBosterToAvoidSpam()
    {
        CBBoostManager.BoostIsActive = false;
    }

    /// <summary>
    /// clears the effects, for the swap boost this is the indicator circles
    /// </summary>
    public static void ClearEffects()
    {
        foreach (var e in effects)
        {
            GameObject.Destroy(e);
        }

        effects.Clear();
    }

    public static void ClearSwapList()
    {
        _tiles.Clear();
        newTurn = true;
    }

    /// <summary>
    /// Get tiles with objects that have the same color as the current object in the grids
    /// </summary>
    /// <param name="tile">current tile</param>
    private static IEnumerable<M3BaseTile> GetOrderedTilesByColor(M3BaseTile tile)
    {
        var tiles = new List<M3BaseTile>();

        // Scans y in the outer loop, so tiles are ordered by row, then column; the recolor
        // sequence follows this order.
        for (int y = 0; y < Match3Grid.Instance.MaxY; ++y)
        {
            for (int x = 0; x < Match3Grid.Instance.MaxX; ++x)
            {
                var obj = Match3Grid.Instance.grid[x][y].currentObject;

                if (obj == null) continue;

                // Only plain objects of the same color count, and the tapped tile is excluded
                // because the caller puts it first.
                if (obj.color == tile.currentObject.color && obj.SpecialObject == SpecialObjectType.NONE
                    && obj.currentTile != tile)
                {
                    tiles.Add(obj.currentTile);
                }
            }
        }

        return tiles;
    }

    private static M3BaseTile GetRandomBaseTile()
    {
        var tiles = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<M3BaseTile>()
            .Where(t => t.currentObject != null && t.currentObject.SpecialObject == SpecialObjectType.NONE).ToList();

        // With no plain object on the grid the list is empty, and index 0 is out of range.
        return tiles[Random.Range(0, tiles.Count)];
    }

    private static M3BaseTile GetRandomBaseTileWithYellowNighebor()
    {
        var tiles = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<M3BaseTile>()
         .Where(t => t.currentObject != null && t.currentObject.SpecialObject == SpecialObjectType.NONE).ToList();
        var tilesToReturn = new List<M3BaseTile>();
        for (int i = 0; i < tiles.Count; i++)
        {
            var nighberYellow = false;
            // Each bounds check comes before the grid access, and short-circuit && keeps the
            // neighbour index inside the grid.
            if (tiles[i].gridX + 1 <= Match3Grid.Instance.MaxX - 1 &&
                Match3Grid.Instance.grid[tiles[i].gridX + 1][tiles[i].gridY].currentObject != null &&
                Match3Grid.Instance.grid[tiles[i].gridX + 1][tiles[i].gridY].currentObject.color == M3Color.YELLOW)
                nighberYellow = true;
            if (tiles[i].gridX - 1 >= 0 &&
                Match3Grid.Instance.grid[tiles[i].gridX - 1][tiles[i].gridY].currentObject != null &&
                Match3Grid.Instance.grid[tiles[i].gridX - 1][tiles[i].gridY].currentObject.color == M3Color.YELLOW)
                nighberYellow = true;
            if (tiles[i].gridY + 1 <= Match3Grid.Instance.MaxY -1 &&
                Match3Grid.Instance.grid[tiles[i].gridX][tiles[i].gridY + 1].currentObject != null &&
                Match3Grid.Instance.grid[tiles[i].gridX][tiles[i].gridY + 1].currentObject.color == M3Color.YELLOW)
                nighberYellow = true;
            if (tiles[i].gridY - 1 >= 0 &&
                Match3Grid.Instance.grid[tiles[i].gridX][tiles[i].gridY - 1].currentObject != null &&
                Match3Grid.Instance.grid[tiles[i].gridX][tiles[i].gridY - 1].currentObject.color == M3Color.YELLOW)
                nighberYellow = true;
            if (nighberYellow)
                tilesToReturn.Add(tiles[i]);
        }

        // If no tile has a yellow neighbour, the list is empty and this indexing throws.
        return tilesToReturn[Random.Range(0, tilesToReturn.Count)];
    }

    private static void PlaySound(string sound, Vector3 position)
    {
        CBAudioManager.Instance.PlaySound(sound, position, 0f, 0.5f, 0.15f);
    }
}

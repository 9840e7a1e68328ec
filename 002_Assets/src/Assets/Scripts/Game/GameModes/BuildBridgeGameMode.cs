/*
 * Runs a level won by turning every UnfinishedBridgeTile on the grid into a finished tile.
 * InitGame registers the objective, shows the bridge UI and counts the unfinished tiles into
 * neededTailParts. It then sets the sprites on all bridge tiles and only afterwards flags
 * BridgeHelper's parts as spawned. Completion, the "so close" text and the failed panel all
 * recount UnfinishedBridgeTile components under tilesContainer at the moment they are asked. The
 * "so close" check also compares the rows of the remaining BridgePart objects with bridge tiles in
 * the same column. End and fail events from Match3Grid set Marshall's mood on the avatar panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class BuildBridgeGameMode : MonoBehaviour, IGameSuccessObjective, IM3GameMode {

    /// <summary>
    /// Unfinished tile count taken once in InitGame; SetupFailedPanel subtracts the current count
    /// from it to get this round's progress.
    /// </summary>
    int neededTailParts;
    public M3BaseTile FirstTile;

    public void InitGame(JObject settings)
    {
        CandyBanditGame.Instance.AddGameSuccessObjective(this);
        UIIngame.Instance.UIBuildBridgePanel.Show();
        UIIngame.Instance.UIBuildBridgePanel.UpdateBridgePartsLeft();
        UIPreGamePanel.Instance.BuildBridge.Show();
        MovesManager.Instance.Init();
        Match3Grid.Instance.EndGameStarted += OnEndGameStarted;
        Match3Grid.Instance.FailedGameStarted += OnFailedGameStarted;
        neededTailParts = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<UnfinishedBridgeTile>().Length;
        BridgeHelper.SetFirstTile();

        SetAllBridgeSprites();
        // Set only after every bridge tile's sprite has been assigned.
        BridgeHelper.AllBridgePartsHasSpawned = true;
    }

void SetAllBridgeSprites()
{
    // Only tiles under tilesContainer are covered; finished and unfinished tiles are handled in
    // two passes.
    var bridgeTiles = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<BridgeTile>();
    for (int i = 0; i < bridgeTiles.Length; i++)
    {
        bridgeTiles[i].SetSprite();
    }
    var unfinishedBridgeTiles = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<UnfinishedBridgeTile>();
    for (int i = 0; i < unfinishedBridgeTiles.Length; i++)
    {
        unfinishedBridgeTiles[i].SetSprite();
    }
}

	void OnEndGameStarted()
	{
        UIIngame.Instance.UIBuildBridgePanel.HideObject();
 		// The panel hides at once, and the happy Marshall appears 1.5 seconds later through the
 		// coroutine.
 		StartCoroutine(WaitForMarshallToRunOffTheBridge());
	}


    IEnumerator WaitForMarshallToRunOffTheBridge()
    {
        yield return new WaitForSeconds(1.5f);
        UIIngame.Instance.AvatarPanel.ShowMarshall(MarshallStates.Happy);
    }

    void OnFailedGameStarted()
    {
        UIIngame.Instance.AvatarPanel.ShowMarshall(MarshallStates.Sad);
    }

    public int MIN_MATCHES()
    {
        return 3;
    }

    public bool IsObjectiveComplete()
    {
        // Recounted on every call rather than cached, so the result always reflects the current
        // grid.
        int left = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<UnfinishedBridgeTile>().Length;
        return left == 0;
    }

    public string FailedDescription
    {
        get
        {
            return LocalizationManager.GetString("out_of_moves_description_collect_bridge_part");
        }
    }

    public string FailedDescriptionSoClose
    {
        get
        {
            return GetDescriptionText();
        }
    }

    string GetDescriptionText()
    {
        var left = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<UnfinishedBridgeTile>().Length;
        // The singular key is used for exactly one tile left; any other count, including 0, uses
        // the plural key.
        var key = left == 1 ? "so_close_description_build_bridge_singular" : "so_close_description_build_bridge_plural";
        return LocalizationManager.GetFormattedString(key, new object[] { left });
    }

    public bool IsCloseToCompleteObjective()
    {
        return CheckIfSoClose();
    }

    bool CheckIfSoClose()
    {
        //check so close to kravet
        var bridgeParts = Match3Grid.Instance.objectContainer.GetComponentsInChildren<BridgePart>();
        // Only 1 to 3 remaining bridge parts can count as close; none, or more than three, returns
        // false.
        if(bridgeParts.Length <= 3 && bridgeParts.Length > 0)
        {
            var allowedAmountOfGaps = SetUpAllowedAmountOfGaps(bridgeParts.Length);
            // Every grid tile that holds either a finished or an unfinished bridge component.
            var tails = Match3Grid.Instance.grid.ToTileList().Where(t => t.GetComponent<BridgeTile>() || t.GetComponent<UnfinishedBridgeTile>()).ToList();
            foreach (var bridgePart in bridgeParts)
            {
                foreach (var tail in tails)
                {
                    // For each part, only the first bridge tile in its column (in list order) is
                    // checked, because of the break. A part with no bridge tile in its column
                    // passes.
                    if(bridgePart.currentTile.gridX == tail.gridX)
                    {
                       // The gap is the tile's gridY minus the part's gridY. For example, with 2
                       // parts the limit is 3, so a part at y 1 under a tile at y 5 (gap 4) fails
                       // the whole check.
                       if(tail.gridY - bridgePart.currentTile.gridY > allowedAmountOfGaps)
                        {
                            return false;
                        }
                        break;
                    }
                   
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fewer remaining parts allow larger gaps: 1 part allows 4, 2 allow 3, 3 allow 2, and any
    /// other count allows 0.
    /// </summary>
    int SetUpAllowedAmountOfGaps(int parts)
    {
        switch (parts)
        {
            case 1 :
                return 4;
            case 2 :
                return 3;
            case 3:
                return 2;
            default:
                return 0;

        }
    }

    public void SetupFailedPanel(UIGameFailedEnding failedPanel)
    {
        var onlyTails = false;

        // An incomplete result from ScoreManager selects objective slot 2 instead of 1 and moves
        // the bridge entry to the second image.
        if(!ScoreManager.Instance.IsObjectiveComplete())
        {
            onlyTails = true;
        }

        var objective = onlyTails ? failedPanel.GetCurrectGameObjective(2) : failedPanel.GetCurrectGameObjective(1);
        if(onlyTails)
        {
            // In slot 2 the first image shows the star with empty text and no checkmark.
            objective.Images[0].sprite = GameLibrary.Instance.Sprites["Star"];
            objective.Texts[0].text = string.Empty;
            objective.Checkmarks[0].gameObject.SetActive(false);
        }
        var frame = onlyTails ? 1 : 0;
        // Tiles finished this round; for example, 5 needed with 2 left gives 3.
        var tailsThisRound = neededTailParts - Match3Grid.Instance.tilesContainer.GetComponentsInChildren<UnfinishedBridgeTile>().Length;
        objective.Images[0 + frame].sprite = GameLibrary.Instance.Sprites["Rainbowbridge_Part"];
        // Reaching neededTailParts means no unfinished tiles remain, so the X mark is hidden;
        // otherwise the checkmark is hidden.
        if(tailsThisRound >= neededTailParts)
        {
            objective.XMarks[0+frame].SetActive(false);
        }
        else
            objective.Checkmarks[0+frame].SetActive(false);

        // Shows how many unfinished tiles remain, not how many were finished.
        objective.Texts[0+frame].text = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<UnfinishedBridgeTile>().Length.ToString();
    }

    public void SetupSuccsessPanel(UIGameSuccessPanel succsessPanel)
    {
        var objective = succsessPanel.GetCurrectGameObjective(-3);
        succsessPanel.HappyMarshall.SetActive(true);
    }

    public string StandardTilePrefab { get { return "standard"; } }
    public List<M3Color> GetColors()
    {
        return null;
    }
}

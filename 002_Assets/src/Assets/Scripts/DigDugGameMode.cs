/*
 * Runs the dig-dug mode, where the goal is to connect every end tile on the board. InitGame
 * gathers the end tiles under the grid's tile container once. The completion, so-close and
 * failed-panel checks then count how many of those tiles are not yet connected, so they all need
 * InitGame to have run first.
 */
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;


public class DigDugGameMode : MonoBehaviour, IGameSuccessObjective, IM3GameMode {
    /// <summary>
    /// Filled only in InitGame, from DigDugTile children of the tile container that are end tiles;
    /// it is not refreshed later.
    /// </summary>
    private List<DigDugTile> EndTiles;

    public int MIN_MATCHES() {
        return 3;
    }

    public string FailedDescription {
        get { return LocalizationManager.GetString("out_of_moves_description_digdug"); }
    }
    public string FailedDescriptionSoClose {
        get { return GetSoCloseDescriptionText(); }
    }

    private string GetSoCloseDescriptionText() {
        // Uses the singular text only when exactly one end tile is still unconnected.
        int objectiveleft = EndTiles.Count(t => !t.IsConnected);
        string langKey = objectiveleft == 1 ? "so_close_description_digdug_singular" : "so_close_description_digdug_plural";
        return LocalizationManager.GetFormattedString(langKey, objectiveleft);
    }

    public void InitGame(JObject settings) {
        MovesManager.Instance.Init();
        CandyBanditGame.Instance.AddGameSuccessObjective(this);

        // Must run after the board's tiles exist, since only the children present at this moment
        // are kept.
        EndTiles = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<DigDugTile>().Where(t => t.IsEndTile).ToList();

        UIPreGamePanel.Instance.DigDug.Show();
        UIIngame.Instance.UIDigDugPanel.Show();
        UIIngame.Instance.UIDigDugPanel.UpdateTilesLeft();
    }

    #region IGameSuccessObjective implementation

    public bool IsObjectiveComplete() {
        return EndTiles.Count(t => !t.IsConnected) == 0;
    }

    public bool IsCloseToCompleteObjective() {
        // Needs more than one end tile and at most 33% of them unconnected: 1 of 4 gives 0.25 and
        // counts as close, while 1 of 3 gives about 0.333 and does not.
        return EndTiles.Count > 1 && (EndTiles.Count(t => !t.IsConnected) / (float)EndTiles.Count) <= 0.33;
    }

    public void SetupFailedPanel(UIGameFailedEnding failedPanel) {
        bool isScoreToLowTolose = false;

        if (!ScoreManager.Instance.IsObjectiveComplete())
            isScoreToLowTolose = true;

        // A missed score adds a leading star slot, which moves the pipe slot to index 1.
        var objective = isScoreToLowTolose ? failedPanel.GetCurrectGameObjective(2) : failedPanel.GetCurrectGameObjective(1);
        if (isScoreToLowTolose) {
            objective.Images[0].sprite = GameLibrary.Instance.Sprites["Star"];
            objective.Texts[0].text = string.Empty;
            objective.Checkmarks[0].gameObject.SetActive(false);
        }

        int deltaSpace = isScoreToLowTolose ? 1 : 0;
        // Number of connected end tiles; when it reaches the total the X is hidden, otherwise the
        // checkmark is.
        int totaltollected = EndTiles.Count - EndTiles.Count(t => !t.IsConnected);

        int i = 0;

        objective.Images[i + deltaSpace].sprite = GameLibrary.Instance.Sprites["DigDug_Pipe_07"];

        if (totaltollected >= EndTiles.Count) {
            objective.XMarks[i + deltaSpace].SetActive(false);
        } else {
            objective.Checkmarks[i + deltaSpace].SetActive(false);
        }

        // Shows how many end tiles are still unconnected.
        objective.Texts[i + deltaSpace].text = EndTiles.Count(t => !t.IsConnected).ToString();
    }

    public void SetupSuccsessPanel(UIGameSuccessPanel succsessPanel) {
        succsessPanel.GetCurrectGameObjective(0);
        Text text = succsessPanel.InformationPanel.GetComponentInChildren<Text>();
        text.text = LocalizationManager.GetString("digdug_description");

        succsessPanel.HappyMarshall.SetActive(true);
    }

    #endregion

    #region IM3GameMode implementation

    public string StandardTilePrefab { get { return "DigDug"; } }


    public List<M3Color> GetColors() {
        return null;
    }

    #endregion
}

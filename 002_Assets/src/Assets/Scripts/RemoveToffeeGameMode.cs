/*
 * Runs the mode whose goal is to clear every toffee tile from the board. InitGame counts the
 * toffee tiles to build a single toffee target for the UI and stores the starting number.
 * Completion and the failed panel recount toffee tiles under the tile container on each call. The
 * so-close text and check count toffee tiles anywhere in the scene instead.
 */
using UnityEngine;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class RemoveToffeeGameMode : MonoBehaviour, IGameSuccessObjective, IM3GameMode {
    /// <summary>
    /// Toffee tiles under the tile container when InitGame ran; the failed panel measures progress
    /// against this number.
    /// </summary>
    int neededToffees;

    public string FailedDescription {
        get { return LocalizationManager.GetString("out_of_moves_description_remove_toffee"); }
    }
    public string FailedDescriptionSoClose {
        get { return GetSoCloseDescriptionText(); }
    }

    private string GetSoCloseDescriptionText () {
        // FindObjectsOfType counts the active ToffeeTile objects in the whole scene, not just
        // those in the tile container.
        int count = FindObjectsOfType<ToffeeTile>().Count();
        string langKey = count == 1 ? "so_close_description_remove_toffee_singular" : "so_close_description_remove_toffee_plural";
        return LocalizationManager.GetFormattedString(langKey, count);
    }

    public void InitGame (JObject settings) {
        // Seeds the UI target with one toffee entry whose amount is the scene-wide count at start.
        int count = FindObjectsOfType<ToffeeTile>().Count();

        List<CollectObjectInfo> toffee = new List<CollectObjectInfo>() { new CollectObjectInfo() { SpecialObjectType = SpecialObjectType.Toffee, ToCollect = count } };

        UIIngame.Instance.UITargets.SetupTargets(toffee);

        UIIngame.Instance.UITargets.Show();
        UIPreGamePanel.Instance.RemoveToffee.Show();

        MovesManager.Instance.Init();
        CandyBanditGame.Instance.AddGameSuccessObjective(this);

        // Counted under the tile container after the mode is registered; the failed panel compares
        // against this value.
        neededToffees = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<ToffeeTile>().Length;
    }

    public int MIN_MATCHES () {
        return 3;
    }

    #region IGameSuccessObjective implementation

    public bool IsObjectiveComplete () {
        int toffees = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<ToffeeTile>().Length;
        return toffees < 1;
    }

    public bool IsCloseToCompleteObjective () {
        // Close when the remaining toffees hold at most 3 HP in total: two toffees with HP 2 and 1
        // count as close, while a single toffee with HP 4 does not.
        var hp = FindObjectsOfType<ToffeeTile>().Sum(t => t.HP);
        return hp <= 3;
    }

    public void SetupFailedPanel (UIGameFailedEnding failedPanel) {
        bool isScoreToLowTolose = false;

        if (!ScoreManager.Instance.IsObjectiveComplete())
            isScoreToLowTolose = true;

        // A missed score adds a leading star slot, and the toffee slot follows it.
        var objective = isScoreToLowTolose ? failedPanel.GetCurrectGameObjective(2) : failedPanel.GetCurrectGameObjective(1);
        if (isScoreToLowTolose) {
            objective.Images[0].sprite = GameLibrary.Instance.Sprites["Star"];
            objective.Texts[0].text = string.Empty;
            objective.Checkmarks[0].gameObject.SetActive(false);
        }

        int deltaSpace = isScoreToLowTolose ? 1 : 0;
        // Toffee tiles removed so far; once it reaches the starting number the X is hidden,
        // otherwise the checkmark is.
        int totaltollected = neededToffees - Match3Grid.Instance.tilesContainer.GetComponentsInChildren<ToffeeTile>().Length;

        int i = 0;

        objective.Images[i + deltaSpace].sprite = GameLibrary.Instance.Sprites["Toffee_02"];

        if (totaltollected >= neededToffees) {
            objective.XMarks[i + deltaSpace].SetActive(false);
        } else {
            objective.Checkmarks[i + deltaSpace].SetActive(false);
        }

        // Shows how many toffee tiles remain under the tile container.
        objective.Texts[i + deltaSpace].text = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<ToffeeTile>().Length.ToString();
    }

    public void SetupSuccsessPanel (UIGameSuccessPanel succsessPanel) {
        succsessPanel.GetCurrectGameObjective(0);
        Text text = succsessPanel.InformationPanel.GetComponentInChildren<Text>();
        text.text = LocalizationManager.GetString("remove_toffee_description");

        succsessPanel.HappyMarshall.SetActive(true);
    }

    #endregion
    #region IM3GameMode implementation

    public string StandardTilePrefab { get { return "standard"; } }


    public List<M3Color> GetColors() {
        return null;
    }

    #endregion
}

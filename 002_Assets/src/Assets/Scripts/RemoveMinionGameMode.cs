/*
 * Runs the mode whose goal is to destroy a set number of minions. InitGame reads that number from
 * the level settings and subscribes to the grid's object-destroyed event. Each destroyed object
 * that carries a Bandit component lowers the count and updates the minion panel. Completion and
 * the failed panel read the same counter.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public partial class RemoveMinionGameMode : MonoBehaviour, IGameSuccessObjective, IM3GameMode {
    /// <summary>
    /// Minions still needed; starts at the "minionsToCollect" setting and can drop below zero if
    /// more are destroyed than required.
    /// </summary>
    int minionsToCollect;
    int minionsOnBoard;

    public void InitGame (JObject settings) {
        minionsToCollect = (int) settings ["minionsToCollect"];
    
        UIIngame.Instance.UIMinionPanel.Show (minionsToCollect);
        UIPreGamePanel.Instance.Minion.Show();
        Match3Grid.Instance.ObjectDestroyed += OnObjectDestroyed;

        MovesManager.Instance.Init ();
        CandyBanditGame.Instance.AddGameSuccessObjective (this);
    }

    public int MIN_MATCHES () {
        return 3;
    }

    #region IGameSuccessObjective implementation

    public bool IsObjectiveComplete () {
        return minionsToCollect < 1;
    }

    public void OnObjectDestroyed (M3BaseObject o, float scoreModifier) {
        // Unity's equality check also treats objects that were already destroyed as null.
        if (o == null) return;

        // Only objects with a Bandit component count as minions.
        if (o.GetComponent<Bandit> ()) {
            minionsToCollect--;
            UIIngame.Instance.UIMinionPanel.UpdateMinionsToCollect ();
        }
    }


    public string FailedDescription {
        get { return "Collect all Minions"; }
    }
    public string FailedDescriptionSoClose {
        get { return "Some text"; }
    }

    /// <summary>
    /// Always false, so this mode never reports being close to done.
    /// </summary>
    public bool IsCloseToCompleteObjective () {
        return false;
    }

    public void SetupFailedPanel (UIGameFailedEnding failedPanel) {
        bool isScoreToLowTolose = !ScoreManager.Instance.IsObjectiveComplete();

        var objective = isScoreToLowTolose ? failedPanel.GetCurrectGameObjective(2) : failedPanel.GetCurrectGameObjective(1);
        if (isScoreToLowTolose) {
            objective.Images[0].sprite = GameLibrary.Instance.Sprites["Star"];
            objective.Texts[0].text = string.Empty;
            objective.Checkmarks[0].gameObject.SetActive(false);
        }

        // Uses slot 1 when a star slot comes first for a missed score, otherwise slot 0.
        int i = isScoreToLowTolose ? 1 : 0;

        // When the counter is below 1 the X is hidden, otherwise the checkmark is.
        objective.Images[i].sprite = GameLibrary.Instance.Sprites["Minion"];
        (minionsToCollect < 1 ? objective.XMarks[i] : objective.Checkmarks[i]).SetActive(false);
        // Clamped so that an overshoot shows 0 rather than a negative number.
        objective.Texts[i].text = Mathf.Max(0, minionsToCollect).ToString();
    }

    public void SetupSuccsessPanel (UIGameSuccessPanel succsessPanel) {
        succsessPanel.GetCurrectGameObjective(0);
        Text text = succsessPanel.InformationPanel.GetComponentInChildren<Text>();
        text.text = LocalizationManager.GetString("remove_minions_description");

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

/*
 * Runs the mode whose goal is to clear every lock tile. It keeps no state of its own: completion
 * and the failed panel count the LockTile components under the grid's tile container each time
 * they are asked. InitGame only shows the lock panels and registers the mode as a success
 * objective.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

partial class RemoveLocksGameMode : MonoBehaviour, IGameSuccessObjective, IM3GameMode {
    public string FailedDescription {
        get { return "Remove all locks"; }
    }
    public string FailedDescriptionSoClose {
        get { return "Some text"; }
    }

    public void InitGame(JObject settings) {
        UIIngame.Instance.UILockPanel.Show();
        UIIngame.Instance.UILockPanel.UpdateLocksLeft();
        UIPreGamePanel.Instance.Lock.Show();

        MovesManager.Instance.Init();
        CandyBanditGame.Instance.AddGameSuccessObjective(this);
    }

    public int MIN_MATCHES() {
        return 3;
    }

    #region IGameSuccessObjective implementation

    /// <summary>
    /// Counts the active LockTile components under the tile container on each call; none left means
    /// complete.
    /// </summary>
    public bool IsObjectiveComplete() {
        int locks = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<LockTile>().Length;
        return locks < 1;
    }

    /// <summary>
    /// Always false, so this mode never reports being close to done.
    /// </summary>
    public bool IsCloseToCompleteObjective() {
        return false;
    }

    public void SetupFailedPanel(UIGameFailedEnding failedPanel) {
        bool isScoreToLowTolose = !ScoreManager.Instance.IsObjectiveComplete();

        // A missed score requests two slots, star first and locks second; otherwise a single slot
        // holds the locks.
        var objective = isScoreToLowTolose ? failedPanel.GetCurrectGameObjective(2) : failedPanel.GetCurrectGameObjective(1);
        if (isScoreToLowTolose) {
            objective.Images[0].sprite = GameLibrary.Instance.Sprites["Star"];
            objective.Texts[0].text = string.Empty;
            objective.Checkmarks[0].gameObject.SetActive(false);
        }

        int i = isScoreToLowTolose ? 1 : 0;
        int locksLeft = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<LockTile>().Length;

        // With no locks left the X is hidden, otherwise the checkmark is, and the text shows how
        // many locks are still on the board.
        objective.Images[i].sprite = GameLibrary.Instance.Sprites["Lock"];
        (locksLeft < 1 ? objective.XMarks[i] : objective.Checkmarks[i]).SetActive(false);
        objective.Texts[i].text = locksLeft.ToString();
    }

    public void SetupSuccsessPanel(UIGameSuccessPanel succsessPanel) {
        succsessPanel.GetCurrectGameObjective(0);
        Text text = succsessPanel.InformationPanel.GetComponentInChildren<Text>();
        text.text = LocalizationManager.GetString("remove_locks_description");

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

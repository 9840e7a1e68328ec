using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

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

    public bool IsObjectiveComplete() {
        int locks = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<LockTile>().Length;
        return locks < 1;
    }

    public bool IsCloseToCompleteObjective() {
        return false;
    }

    #endregion
    #region IM3GameMode implementation

    public string StandardTilePrefab { get { return "standard"; } }


    public List<M3Color> GetColors() {
        return null;
    }

    #endregion
}

using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public partial class RemoveMinionGameMode : MonoBehaviour, IGameSuccessObjective, IM3GameMode {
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
        if (o == null) return;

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

    public bool IsCloseToCompleteObjective () {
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

/*
 * Runs a level won by clearing chocolate. InitGame shows the chocolate panel with the starting
 * number of ChocoTile objects, shows the pre-game panel, initialises moves and registers the mode
 * with CandyBanditGame. Completion is decided by ChocolateManager. The close-to-complete check
 * always answers false, and both panel setup hooks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ChocolateGameMode : MonoBehaviour, IGameSuccessObjective, IM3GameMode {
   
    public int MIN_MATCHES()
    {
        return 3;
    }

    public string FailedDescription 
    {
        get
        {
            return "Remove all cotton candy";
        } 
    }

    public string FailedDescriptionSoClose
    {
        get
        {
            return "Some text";
        }
    }

    public void InitGame(JObject settings)
    {
        UIIngame.Instance.UIChocoPanel.Show();
        // The count is taken once here from the active ChocoTile objects in the scene.
        UIIngame.Instance.UIChocoPanel.UpdateChocolatesLeft(FindObjectsOfType<ChocoTile>().Length);
        UIPreGamePanel.Instance.Chocolate.Show();
        MovesManager.Instance.Init();
        CandyBanditGame.Instance.AddGameSuccessObjective(this);
    }

    public bool IsObjectiveComplete()
    {
        return ChocolateManager.Instance.AllChocolateGone();
    }

    public bool IsCloseToCompleteObjective()
    {
        return false;
    }

    public void SetupFailedPanel(UIGameFailedEnding failedPanel)
    {
    }

    public void SetupSuccsessPanel(UIGameSuccessPanel succsessPanel)
    {
    }

    public string StandardTilePrefab { get { return "standard"; } }
    public List<M3Color> GetColors()
    {
        return null;
    }
}

/*
 * Final step of the level-twelve swap walkthrough. After each finished round it checks whether the
 * tutorial boss reports nextPositionSwitch equal to 1. If so, it highlights two tiles and shows a
 * closing dialog, and dismissing that dialog ends the tutorial through OnExit.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeventhLevelTutorialEightState : ITutorialState
{
    TutorialBoss boss;

    public void OnEnter()
    {
        Match3Grid.Instance.RoundComplete += RoundComplete;

        // Unity names instantiated copies with a (Clone) suffix. If no such object exists, boss
        // stays null and RoundComplete never shows the dialog.
        GameObject go = GameObject.Find("TutorialBoss(Clone)");
        if(go)
        {
            boss = go.GetComponent<TutorialBoss>();
        }
    }

    private void RoundComplete()
    {
        if (boss && boss.nextPositionSwitch == 1)
        {
            TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[7][2], Match3Grid.Instance.grid[7][3] });
            UIIngame.Instance.UiTutorialPanel.TutorialDialogBottom.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twelve_dialogue_8"), TutorialAvatarImages.Marshall);
        }
    }

    private void OnDialogClosed()
    {
        // Clearing the state runs OnExit first, which unsubscribes, restores hints and ends the
        // tutorial before the next two lines run.
        TutorialManager.Instance.CurrentState = null;
        UIIngame.Instance.UiTutorialPanel.TutorialDialogBottom.Hide();
        TutorialManager.Instance.RemoveHighlight();
    }

    public void Next()
    {

    }

    public void OnExit()
    {
        Match3Grid.Instance.RoundComplete -= RoundComplete;
        Match3Grid.Instance.ShowHints = true;
        TutorialManager.Instance.SetPanelAsFirstSibling();
        TutorialManager.Instance.EndTutorial();
    }
}

/*
 * Last BFlow step of the first-level tutorial. OnEnter pauses the grid, shows a positioned dialog
 * and highlights every orange object still on the board. Closing the dialog clears CurrentState
 * with no successor and removes the highlight. OnExit then undoes the setup: it unpauses the grid,
 * turns hints and input highlighting back on, restores the target panel's parent and the panel
 * order, and ends the tutorial.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FirstLevelTutorialFourthStateBFlow : ITutorialState
{
    public void OnEnter()
    {
        Match3Grid.Instance.PauseGame();
        UIIngame.Instance.UiTutorialPanel.ShowOnPosition(0.06f, 0.85f, OnDialogClosed, LocalizationManager.GetString("tutorial_one_dialogue_4_BFlow"), TutorialAvatarImages.Marshall);
        TutorialManager.Instance.ShowUIOverlay(UIIngame.Instance.UITargets.gameObject);
        TutorialManager.Instance.HideUIOverlay();
        Match3Grid.Instance.GridInput.ShowHighlight = false;
        // Collects the tiles under orange objects that are not yet destroyed, so the highlight
        // follows whatever orange pieces the earlier steps left on the board.
        List<M3BaseTile> tiles = (from x in Match3Grid.Instance.objectContainer.GetComponentsInChildren<M3BaseObject>()
                        where x.color == M3Color.ORANGE && !x.thisisdestroyed
                        select x into o
                        select o.currentTile).ToList();

        // If no orange object is left, the list is empty and no highlight is requested.
        if (tiles.Count > 0)
        {
            TutorialManager.Instance.HighlightTiles(tiles);
        }
    }

    private void OnDialogClosed()
    {
        TutorialManager.Instance.CurrentState = null;
        TutorialManager.Instance.RemoveHighlight();
    }

    public void Next()
    {
    }

    public void OnExit()
    {
        Match3Grid.Instance.UnPauseGame();
        Match3Grid.Instance.ShowHints = true;
        UIIngame.Instance.RevertTargetPanelParent();
        TutorialManager.Instance.SetPanelAsFirstSibling();
        TutorialManager.Instance.EndTutorial();
        Match3Grid.Instance.GridInput.ShowHighlight = true;
    }
}

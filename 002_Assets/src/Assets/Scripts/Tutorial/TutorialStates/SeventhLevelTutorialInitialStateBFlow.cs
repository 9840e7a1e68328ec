/*
 * Walks the player through the level-seven tutorial as a chain of four ITutorialState objects,
 * each handing over by assigning the next one to TutorialManager.Instance.CurrentState. The first
 * and last states pause the grid and wait for a dialog's close callback. The middle two wait for a
 * guided swap: GotMatch clears the highlight, dialog and swipe arrow, and RoundComplete unlocks
 * input and moves on. The middle states subscribe to grid events in OnEnter and unsubscribe in
 * OnExit, so handlers stay attached to the grid until OnExit runs. Hints stay off from the first
 * state until the last state's OnExit turns them back on and ends the tutorial.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SeventhLevelTutorialInitialStateBFlow : ITutorialState
{
    public SeventhLevelTutorialInitialStateBFlow()
    {
    }

    public void OnEnter()
    {
        TutorialManager.Instance.SetPanelAsLastSibling();
        TutorialManager.Instance.StartTutorial();

        Match3Grid.Instance.PauseGame();
        // Highlights the nine tiles grid[0][5] through grid[8][5], which share the second index 5.
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[0][5], Match3Grid.Instance.grid[1][5],
            Match3Grid.Instance.grid[2][5], Match3Grid.Instance.grid[3][5], Match3Grid.Instance.grid[4][5],
            Match3Grid.Instance.grid[5][5], Match3Grid.Instance.grid[6][5], Match3Grid.Instance.grid[7][5],
            Match3Grid.Instance.grid[8][5] });
        Match3Grid.Instance.ShowHints = false;
        // OnDialogClosed is passed as the callback, so this state advances only through it and the
        // grid stays paused until then.
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(OnDialogClosed,
            LocalizationManager.GetString("tutorial_seven_dialogue_1_BFlow"),
            TutorialAvatarImages.Ellie, false);

        Match3Grid.Instance.GridInput.ShowHighlight = false;
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();

        TutorialManager.Instance.CurrentState = new SeventhLevelTutorialSecondStateBFlow();
    }


    public void Next()
    {
    }

    public void OnExit()
    {
        // The PauseGame from OnEnter is undone only here, which the next state relies on because
        // it waits for a real swap.
        Match3Grid.Instance.UnPauseGame();
    }
}

public class SeventhLevelTutorialSecondStateBFlow : ITutorialState
{
    UISwipeArrow swipeArrow;

    public SeventhLevelTutorialSecondStateBFlow()
    {
    }

    public void OnEnter()
    {
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // Each tile is paired with the direction toward the other, grid[6][3] DOWN and grid[6][4]
        // UP, two tiles one apart in the second index, so both ends of the same swap are
        // described.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[6][3], DragDirection.DOWN,
            Match3Grid.Instance.grid[6][4], DragDirection.UP);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[6][3], DragDirection.DOWN);
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[6][3], Match3Grid.Instance.grid[7][3],
            Match3Grid.Instance.grid[6][4], Match3Grid.Instance.grid[7][4], Match3Grid.Instance.grid[8][4] });
        // No close callback is given; this state moves on through RoundComplete, and OnMatch hides
        // the dialog.
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null,
            LocalizationManager.GetString("tutorial_seven_dialogue_2_BFlow"),
            TutorialAvatarImages.Marshall, true);
    }

    void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        // Input is unlocked before the next state is assigned, because that state sets its own
        // lock.
        TutorialManager.Instance.CurrentState = new SeventhLevelTutorialThirdStateBFlow();
    }

    void OnMatch(DragDirection lastDirection, System.Collections.Generic.List<M3BaseTile> matches)
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();

        // Unity's overloaded null comparison also treats an already destroyed arrow as null, so a
        // later GotMatch in the round skips the destroy.
        if (swipeArrow != null)
        {
            Object.Destroy(swipeArrow.gameObject);
        }
    }

    public void Next()
    {
    }

    public void OnExit()
    {
        Match3Grid.Instance.GotMatch -= OnMatch;
        Match3Grid.Instance.RoundComplete -= RoundComplete;
    }
}

public class SeventhLevelTutorialThirdStateBFlow : ITutorialState
{
    UISwipeArrow swipeArrow;

    public SeventhLevelTutorialThirdStateBFlow()
    {
    }

    public void OnEnter()
    {
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // The swap is the same pattern as the previous state, at grid[2][3] and grid[2][4]; the
        // highlight also covers grid[2][1] and grid[2][2], four tiles sharing the first index 2.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[2][3], DragDirection.DOWN,
            Match3Grid.Instance.grid[2][4], DragDirection.UP);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[2][3], DragDirection.DOWN);
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[2][1], Match3Grid.Instance.grid[2][2],
            Match3Grid.Instance.grid[2][3], Match3Grid.Instance.grid[2][4] });
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null,
            LocalizationManager.GetString("tutorial_seven_dialogue_3_BFlow"),
            TutorialAvatarImages.Marshall, true);
    }

    void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new SeventhLevelTutorialFourthStateBFlow();
    }

    void OnMatch(DragDirection lastDirection, System.Collections.Generic.List<M3BaseTile> matches)
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();

        if (swipeArrow != null)
        {
            Object.Destroy(swipeArrow.gameObject);
        }
    }

    public void Next()
    {
    }

    public void OnExit()
    {
        Match3Grid.Instance.GotMatch -= OnMatch;
        Match3Grid.Instance.RoundComplete -= RoundComplete;
    }
}

public class SeventhLevelTutorialFourthStateBFlow : ITutorialState
{
    public SeventhLevelTutorialFourthStateBFlow()
    {
    }

    public void OnEnter()
    {
        Match3Grid.Instance.PauseGame();
        // The bridge panel is handed to ShowUIOverlay and the overlay is hidden again right after
        // the dialog opens; the panel's parent is reverted only in OnDialogClosed.
        TutorialManager.Instance.ShowUIOverlay(UIIngame.Instance.UIBuildBridgePanel.gameObject);
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTopRight.Show(OnDialogClosed,
            LocalizationManager.GetString("tutorial_seven_dialogue_4_BFlow"),
            TutorialAvatarImages.Marshall, false);
        TutorialManager.Instance.HideUIOverlay();
        // Collects currentTile from each active BridgePart under objectContainer
        // (GetComponentsInChildren skips inactive objects by default); with no bridge parts the
        // list is empty.
        var tilesToHighlight =
            Match3Grid.Instance.objectContainer.GetComponentsInChildren<BridgePart>().Select(o => o.currentTile)
                .ToList();

        TutorialManager.Instance.HighlightTiles(tilesToHighlight);
    }

    void OnDialogClosed()
    {
        UIIngame.Instance.RevertBridgePanelParent();
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTopRight.Hide();
        // Clearing CurrentState ends the level-seven chain; no further state follows.
        TutorialManager.Instance.CurrentState = null;
    }


    public void Next()
    {
    }

    public void OnExit()
    {
        Match3Grid.Instance.UnPauseGame();
        Match3Grid.Instance.ShowHints = true;
        TutorialManager.Instance.EndTutorial();
    }
}

/*
 * Runs the three-step level-sixteen tutorial: a paused dialog spotlighting grid[3][3], a locked
 * swap the player must make, and a closing dialog while the targets panel is used with the
 * overlay. Each state advances by assigning TutorialManager.Instance.CurrentState, the dialog
 * states from their close callbacks and the swap state from the grid's RoundComplete event. Hints
 * are turned off in the first state and back on in the last state's OnExit, which also ends the
 * tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

public class SexteenthLevelTutorialInitialStateBFlow : ITutorialState
{
    public SexteenthLevelTutorialInitialStateBFlow()
    {
    }

    public void OnEnter()
    {
        TutorialManager.Instance.StartTutorial();
        // Paused here and unpaused in this state's OnExit, so the grid can take input again in the
        // swap state that follows.
        Match3Grid.Instance.PauseGame();
        Match3Grid.Instance.ShowHints = false;
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[3][3] });
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(OnDialogClosed,
            LocalizationManager.GetString("tutorial_sixteen_dialogue_1_BFlow"),
            TutorialAvatarImages.Marshall, false);
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();

        TutorialManager.Instance.CurrentState = new SexteenthLevelTutorialSecondStateBFlow();
    }


    public void Next()
    {
    }

    public void OnExit()
    {
        Match3Grid.Instance.UnPauseGame();
    }
}

public class SexteenthLevelTutorialSecondStateBFlow : ITutorialState
{
    UISwipeArrow swipeArrow;

    public SexteenthLevelTutorialSecondStateBFlow()
    {
    }

    public void OnEnter()
    {
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // Pairs grid[4][2] moving DOWN with grid[4][3] moving UP, the two ends of one swap between
        // tiles one apart in the second index.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[4][2], DragDirection.DOWN,
            Match3Grid.Instance.grid[4][3], DragDirection.UP);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[4][2], DragDirection.DOWN);
        // Highlights the swap pair together with grid[2][3] and grid[3][3]; grid[3][3] is also the
        // tile spotlighted by the first state.
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[2][3], Match3Grid.Instance.grid[3][3],
            Match3Grid.Instance.grid[4][3], Match3Grid.Instance.grid[4][2] });
        // The dialog is shown through ShowOnPosition with 0.07 and 0.25 and no close callback, so
        // the state advances on RoundComplete.
        UIIngame.Instance.UiTutorialPanel.ShowOnPosition(0.07f, 0.25f, null,
            LocalizationManager.GetString("tutorial_sixteen_dialogue_2_BFlow"),
            TutorialAvatarImages.Marshall, true);
    }

    void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new SexteenthLevelTutorialThirdStateBFlow();
    }

    void OnMatch(DragDirection lastDirection, System.Collections.Generic.List<M3BaseTile> matches)
    {
        TutorialManager.Instance.RemoveHighlight();
        // The text is closed through TutorialDialogModifiable, not the TutorialDialogMiddleTop
        // used by the other states here.
        UIIngame.Instance.UiTutorialPanel.TutorialDialogModifiable.Hide();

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

public class SexteenthLevelTutorialThirdStateBFlow : ITutorialState
{
    public SexteenthLevelTutorialThirdStateBFlow()
    {
    }

    public void OnEnter()
    {
        Match3Grid.Instance.PauseGame();
        // UITargets is handed to ShowUIOverlay and the overlay is hidden again at once; the
        // targets panel's parent is reverted in OnDialogClosed.
        TutorialManager.Instance.ShowUIOverlay(UIIngame.Instance.UITargets.gameObject);
        TutorialManager.Instance.HideUIOverlay();
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[3][6] });
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(OnDialogClosed,
            LocalizationManager.GetString("tutorial_sixteen_dialogue_3_BFlow"),
            TutorialAvatarImages.Marshall, false);
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.RevertTargetPanelParent();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();
        // Clearing CurrentState ends the level-sixteen chain.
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

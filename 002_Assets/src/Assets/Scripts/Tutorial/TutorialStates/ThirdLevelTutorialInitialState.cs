/*
 * Starts the level-three tutorial. The first state pauses the grid, shows an overlay with no
 * element raised and a dialog, and on closing hands over to ThirdLevelTutorialSecondState. The
 * second state starts the tutorial, turns hints off and locks input to one swap. It clears its
 * visuals on GotMatch, and on RoundComplete it unlocks input and moves to
 * ThirdLevelTutorialThirdState.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThirdLevelTutorialInitialState : ITutorialState
{
    public ThirdLevelTutorialInitialState()
    {
    }

    public void OnEnter()
    {
        Match3Grid.Instance.PauseGame();
        TutorialManager.Instance.ShowUIOverlay(null);
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTopRight.Show(OnDialogClosed,
            LocalizationManager.GetString("tutorial_three_dialogue_3"),
            TutorialAvatarImages.Ellie, false);
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.HideUIOverlay();
        UIIngame.Instance.RevertTargetPanelParent();

        UIIngame.Instance.UiTutorialPanel.TutorialDialogTopRight.Hide();
        TutorialManager.Instance.CurrentState = null;
        TutorialManager.Instance.CurrentState = new ThirdLevelTutorialSecondState();
    }

    public void Next()
    {
    }

    public void OnExit()
    {
        // Lifting the pause here lets the player make the swap in the second state.
        Match3Grid.Instance.UnPauseGame();
    }
}

public class ThirdLevelTutorialSecondState : ITutorialState
{
    UISwipeArrow swipeArrow;

    public ThirdLevelTutorialSecondState()
    {
    }

    public void OnEnter()
    {
        TutorialManager.Instance.StartTutorial();
        Match3Grid.Instance.ShowHints = false;
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;

        // Highlights grid[0][3] to grid[3][3] plus grid[2][2] and grid[2][4], the tiles on either
        // side of grid[2][3] in the second index.
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[0][3], Match3Grid.Instance.grid[1][3],
            Match3Grid.Instance.grid[2][3], Match3Grid.Instance.grid[2][2], Match3Grid.Instance.grid[2][4], Match3Grid.Instance.grid[3][3] });
        // grid[3][3] dragged LEFT and grid[2][3] dragged RIGHT are the two ends of one swap
        // between tiles one apart in the first index.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[3][3], DragDirection.LEFT,
            Match3Grid.Instance.grid[2][3], DragDirection.RIGHT);

        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[3][3], DragDirection.LEFT);

        // No close callback is passed; the state advances on RoundComplete, and OnMatch hides this
        // dialog.
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTopRight.Show(null,
            LocalizationManager.GetString("tutorial_three_dialogue_1"),
            TutorialAvatarImages.Ellie, false);
    }

    void OnMatch(DragDirection lastdirection, System.Collections.Generic.List<M3BaseTile> matches)
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTopRight.Hide();

        if (swipeArrow != null)
        {
            Object.Destroy(swipeArrow.gameObject);
        }
    }

    void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new ThirdLevelTutorialThirdState();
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

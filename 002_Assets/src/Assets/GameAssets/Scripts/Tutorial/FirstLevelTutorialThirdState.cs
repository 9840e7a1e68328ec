/*
 * This is a tutorial step that allows only the swap of (1,3) down with (1,4) up. It shows an
 * arrow, highlights the swap and row 4 from x=0 to x=3, and opens a top dialog. The guides vanish
 * on the first match. Once the round completes, input is unlocked and FirstLevelTutorialFourth
 * becomes the state.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirstLevelTutorialThirdState : ITutorialState
{
    private UISwipeArrow swipeArrow;

    public void OnEnter()
    {
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // Here the upper cell (1,3) drags DOWN and (1,4) drags UP. Each direction points at the
        // partner cell.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[1][3], DragDirection.DOWN,
            Match3Grid.Instance.grid[1][4], DragDirection.UP);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[1][3], DragDirection.DOWN);
        // The highlighted cells include row 4 at x 0, 2 and 3, which the piece moved into (1,4)
        // lines up with.
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>
        {
            Match3Grid.Instance.grid[0][4],
            Match3Grid.Instance.grid[1][3],
            Match3Grid.Instance.grid[1][4],
            Match3Grid.Instance.grid[2][4],
            Match3Grid.Instance.grid[3][4],
        });

        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_one_dialogue_3"), TutorialAvatarImages.Ellie, true);
    }

    private void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        // The event handlers are unhooked in OnExit.
        TutorialManager.Instance.CurrentState = new FirstLevelTutorialFourth();
    }

    /// <summary>
    /// Guides are removed at the match, while the grid lock persists until RoundComplete.
    /// </summary>
    private void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches)
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();

        if (swipeArrow != null)
        {
            GameObject.Destroy(swipeArrow.gameObject);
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

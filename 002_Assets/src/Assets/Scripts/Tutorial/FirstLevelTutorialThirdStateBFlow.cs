/*
 * Third first-level BFlow step. It locks input to one horizontal swap between grid[4][0] and
 * grid[5][0], and shows an arrow, a highlight and a top dialog. A match clears those cues. The end
 * of the round unlocks the grid and sets FirstLevelTutorialFourthStateBFlow as the next state.
 * OnExit removes the handlers subscribed in OnEnter.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirstLevelTutorialThirdStateBFlow : ITutorialState
{
    private UISwipeArrow swipeArrow;

    public void OnEnter()
    {
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // Lock the grid so the player cannot modify any tiles than the one given
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[4][0], DragDirection.RIGHT, Match3Grid.Instance.grid[5][0], DragDirection.LEFT);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[4][0], DragDirection.RIGHT);
        // Highlights the moving tile, the tile it swaps with, and grid[5][1] and grid[5][2], which
        // line up with the moved piece.
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() { Match3Grid.Instance.grid[4][0], Match3Grid.Instance.grid[5][0], Match3Grid.Instance.grid[5][1], Match3Grid.Instance.grid[5][2] });
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_one_dialogue_3_BFlow"), TutorialAvatarImages.Marshall, true);
    }

    private void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new FirstLevelTutorialFourthStateBFlow();
    }

    /// <summary>
    /// Runs on GotMatch, so cues disappear on the first match even if cascades continue until
    /// RoundComplete.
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

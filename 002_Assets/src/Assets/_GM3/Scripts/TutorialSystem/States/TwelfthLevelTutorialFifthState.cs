/*
 * Fifth step of the level-twelve walkthrough. It sets up only the swap of grid[4][4] moving left
 * with grid[3][4] moving right, puts an arrow on grid[4][4] and highlights five tiles. A match
 * hides the top dialog, highlight and arrow. The completed round unlocks the grid and moves to the
 * sixth step.
 */
using UnityEngine;
using System.Collections.Generic;

public class TwelfthLevelTutorialFifthState : ITutorialState {
    private UISwipeArrow swipeArrow;

    public void OnEnter() {
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[4][4], DragDirection.LEFT, Match3Grid.Instance.grid[3][4], DragDirection.RIGHT);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[4][4], DragDirection.LEFT);
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[3][2], Match3Grid.Instance.grid[3][3], Match3Grid.Instance.grid[3][4], Match3Grid.Instance.grid[3][5], Match3Grid.Instance.grid[4][4] });
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_twelve_dialogue_5"), TutorialAvatarImages.Ellie, true);
    }

    private void RoundComplete() {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new TwelfthLevelTutorialSixthState();
    }

    private void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches) {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
        // Destroyed Unity objects compare equal to null, so once the destroy takes effect, later
        // matches in the round skip this call.
        if(swipeArrow != null) Object.Destroy(swipeArrow.gameObject);
    }

    public void Next() {

    }

    public void OnExit() {
        Match3Grid.Instance.GotMatch -= OnMatch;
        Match3Grid.Instance.RoundComplete -= RoundComplete;
    }
}

/*
 * Last guided swap of this flow: grid[3][5] moving left with grid[2][5] moving right, with four
 * highlighted tiles that share the second index 5. After a match clears the guidance, the
 * completed round unlocks the grid and ends the tutorial directly rather than entering another
 * state.
 */
using UnityEngine;
using System.Collections.Generic;

public class TwelfthLevelTutorialSixthState : ITutorialState {
    private UISwipeArrow swipeArrow;

    public void OnEnter() {
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[3][5], DragDirection.LEFT, Match3Grid.Instance.grid[2][5], DragDirection.RIGHT);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[3][5], DragDirection.LEFT);
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[0][5], Match3Grid.Instance.grid[1][5], Match3Grid.Instance.grid[2][5], Match3Grid.Instance.grid[3][5] });
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_twelve_dialogue_6"), TutorialAvatarImages.Marshall, true);
    }

    private void RoundComplete() {
        Match3Grid.Instance.GridInput.UnlockGrid();
        // Clearing the state runs OnExit, which removes this handler mid-event. The remaining
        // lines still run, because C# invokes the delegate list as it stood when the event fired.
        TutorialManager.Instance.CurrentState = null;
        Match3Grid.Instance.ShowHints = true;
        TutorialManager.Instance.SetPanelAsFirstSibling();
        TutorialManager.Instance.EndTutorial();
    }

    private void OnMatch(DragDirection lastDirection, List<M3BaseTile> matches) {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();
        if(swipeArrow != null) Object.Destroy(swipeArrow.gameObject);
    }

    public void Next() {

    }

    public void OnExit() {
        Match3Grid.Instance.GotMatch -= OnMatch;
        Match3Grid.Instance.RoundComplete -= RoundComplete;
    }
}

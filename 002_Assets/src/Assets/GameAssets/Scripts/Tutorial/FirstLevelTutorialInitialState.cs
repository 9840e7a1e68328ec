/*
 * This is the opening step of the first level's tutorial chain. It brings the tutorial panel to
 * the front, starts the tutorial, turns grid hints off and permits only the swap of (4,4) up with
 * (4,3) down. A match clears the arrow, highlight and dialog. Round completion unlocks input and
 * installs FirstLevelTutorialSecondState. The following states in this chain assume this setup
 * already exists.
 */
using ES2Internal;
using System.Collections.Generic;
using UnityEngine;

public class FirstLevelTutorialInitialState : ITutorialState
{
    private UISwipeArrow swipeArrow;

    public void OnEnter()
    {
        // The panel is raised before StartTutorial, so the tutorial UI draws above the grid from
        // the outset.
        TutorialManager.Instance.SetPanelAsLastSibling();
        TutorialManager.Instance.StartTutorial();

        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // Both cells of the swap are locked with opposite directions, so the move works from
        // either tile.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[4][4], DragDirection.UP,
            Match3Grid.Instance.grid[4][3], DragDirection.DOWN);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[4][4], DragDirection.UP);
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>
        {
            Match3Grid.Instance.grid[2][3],
            Match3Grid.Instance.grid[3][3],
            Match3Grid.Instance.grid[4][3],
            Match3Grid.Instance.grid[4][4],
        });

        // Nothing in this state turns hints back on; OnExit leaves them off, so later steps
        // inherit the setting.
        Match3Grid.Instance.ShowHints = false;
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_one_dialogue_1"), TutorialAvatarImages.Ellie, true);
    }

    private void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        // OnExit is where the GotMatch and RoundComplete handlers are released.
        TutorialManager.Instance.CurrentState = new FirstLevelTutorialSecondState();
    }

    public void Next()
    {
    }

    public void OnExit()
    {
        Match3Grid.Instance.GotMatch -= OnMatch;
        Match3Grid.Instance.RoundComplete -= RoundComplete;
    }

    /// <summary>
    /// Removes only the guides on a match. The grid stays locked until the round finishes.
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
}

/*
 * Opens the first-level BFlow tutorial. OnEnter moves the tutorial panel to the front, starts the
 * tutorial and subscribes to the match and round-complete events. It then locks input to one swap
 * and shows a swipe arrow, a tile highlight and a top dialog. OnMatch clears those cues once the
 * swap matches. RoundComplete unlocks the grid and hands over to
 * FirstLevelTutorialSecondStateBFlow. OnExit drops both handlers so this instance stops reacting
 * after the hand-over.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirstLevelTutorialInitialStateBFlow : ITutorialState
{
    private UISwipeArrow swipeArrow;

    public void OnEnter()
    {
        TutorialManager.Instance.SetPanelAsLastSibling();
        TutorialManager.Instance.StartTutorial();
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // Lock the grid so the player cannot modify any tiles than the one given
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[6][2], DragDirection.LEFT, Match3Grid.Instance.grid[5][2], DragDirection.RIGHT);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[6][2], DragDirection.LEFT);
        // The highlight covers the moving tile plus grid[5][1..3], so the player can see the line
        // the swap completes.
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() { Match3Grid.Instance.grid[5][1], Match3Grid.Instance.grid[5][2], Match3Grid.Instance.grid[5][3], Match3Grid.Instance.grid[6][2] });
        Match3Grid.Instance.ShowHints = false;
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_one_dialogue_1_BFlow"), TutorialAvatarImages.Marshall, true);
    }

    private void RoundComplete()
    {
        // Make the grid available to player input again
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new FirstLevelTutorialSecondStateBFlow();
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
    /// Unity's overloaded null check also reports a destroyed object as null, so if this handler
    /// runs again the arrow is not destroyed twice.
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

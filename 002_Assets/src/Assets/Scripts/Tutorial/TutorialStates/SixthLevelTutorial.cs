/*
 * Runs the single-step level-six tutorial: it limits input to one swap of grid[3][3] and
 * grid[4][3], shows an arrow and a dialog, and finishes when that round completes. NewMove clears
 * the highlight, dialog and arrow as soon as the move is made, while RoundComplete unlocks input
 * and clears TutorialManager's state. OnExit undoes OnEnter: it unsubscribes both handlers, turns
 * hints on, moves the panel back to first sibling and ends the tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

public class SixthLevelTutorial : ITutorialState
{
    UISwipeArrow swipeArrow;

    public void OnEnter()
    {
        // In Unity UI the last sibling is drawn over its siblings.
        TutorialManager.Instance.SetPanelAsLastSibling();
        TutorialManager.Instance.StartTutorial();
        Match3Grid.Instance.NewMove += OnNewMove;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[3][3], DragDirection.RIGHT,
            Match3Grid.Instance.grid[4][3], DragDirection.LEFT);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[3][3], DragDirection.RIGHT);
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[3][3], Match3Grid.Instance.grid[4][3] });
        Match3Grid.Instance.ShowHints = false;
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null, LocalizationManager.GetString("tutorial_six_dialogue_1"), TutorialAvatarImages.Marshall, true);
    }

    void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = null;
    }

    public void Next()
    {
    }

    public void OnExit()
    {
        Match3Grid.Instance.NewMove -= OnNewMove;
        Match3Grid.Instance.RoundComplete -= RoundComplete;
        Match3Grid.Instance.ShowHints = true;

        TutorialManager.Instance.SetPanelAsFirstSibling();
        TutorialManager.Instance.EndTutorial();
    }

    void OnNewMove()
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Hide();

        if (swipeArrow != null)
        {
            Object.Destroy(swipeArrow.gameObject);
        }
    }
}

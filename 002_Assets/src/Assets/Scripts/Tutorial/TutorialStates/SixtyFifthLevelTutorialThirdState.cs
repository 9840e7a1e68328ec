/*
 * Guides the level-sixty-five swap: input is locked to grid[5][4] moving UP paired with grid[5][3]
 * moving DOWN, with a swipe arrow, highlight and dialog shown. GotMatch clears those visuals, and
 * RoundComplete unlocks input and moves to SixtyFifthLevelTutorialFourthState; OnExit unsubscribes
 * both handlers.
 */
using System.Collections.Generic;
using UnityEngine;

public class SixtyFifthLevelTutorialThirdState : ITutorialState
{
    UISwipeArrow swipeArrow;

    public void OnEnter()
    {
        Match3Grid.Instance.GotMatch += OnMatch;
        Match3Grid.Instance.RoundComplete += RoundComplete;
        // The two tiles are one apart in the second index, so the pair describes one swap from
        // either end.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[5][4], DragDirection.UP,
            Match3Grid.Instance.grid[5][3], DragDirection.DOWN);
        swipeArrow = TutorialManager.Instance.AddSwipeArrow(Match3Grid.Instance.grid[5][4], DragDirection.UP);
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[5][4], Match3Grid.Instance.grid[5][3],
            Match3Grid.Instance.grid[3][3], Match3Grid.Instance.grid[4][3], Match3Grid.Instance.grid[4][2] });
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTop.Show(null,
            LocalizationManager.GetString("tutorial_sixtyFifth_dialogue_2"),
            TutorialAvatarImages.Marshall, true);
    }

    void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        // Input is unlocked before handing over, since the fourth state sets no lock of its own.
        TutorialManager.Instance.CurrentState = new SixtyFifthLevelTutorialFourthState();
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

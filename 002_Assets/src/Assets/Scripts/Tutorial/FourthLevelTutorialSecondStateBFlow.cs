/*
 * BFlow copy of the fourth-level candy-bag step that differs only in its dialog text. It pauses
 * the grid, shows the overlay, dialog and a highlight on all candy-bag tiles. It then waits for
 * the dialog to close before it restores the targets panel and clears CurrentState. OnExit
 * unpauses, turns hints on and ends the tutorial.
 */
using System.Collections.Generic;
using System.Linq;

public class FourthLevelTutorialSecondStateBFlow : ITutorialState
{
    public void OnEnter()
    {
        Match3Grid.Instance.PauseGame();
        TutorialManager.Instance.ShowUIOverlay(UIIngame.Instance.UITargets.gameObject);
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_four_dialogue_2_BFlow"), TutorialAvatarImages.Ellie);
        TutorialManager.Instance.HideUIOverlay();
        // Every CandyBag under objectContainer contributes its currentTile, in the order Unity
        // returns the components.
        List<M3BaseTile> tiles = Match3Grid.Instance.objectContainer.GetComponentsInChildren<CandyBag>().Select(o => o.currentTile).ToList();
        TutorialManager.Instance.HighlightTiles(tiles);
    }

    private void OnDialogClosed()
    {
        TutorialManager.Instance.RemoveHighlight();
        UIIngame.Instance.RevertTargetPanelParent();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogTopRight.Hide();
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

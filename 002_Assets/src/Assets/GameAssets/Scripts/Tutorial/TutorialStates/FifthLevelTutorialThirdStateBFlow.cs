/*
 * This is the final step of the alternative fifth-level chain. It shows a closable middle dialog
 * over an overlay and pauses the grid. Closing the dialog only clears CurrentState. All
 * restoration happens in OnExit: hiding the overlay, unpausing, and re-enabling the input
 * highlight and hints switched off earlier in the chain, before ending the tutorial.
 */
using UnityEngine;

public class FifthLevelTutorialThirdStateBFlow : ITutorialState
{
    public void OnEnter()
    {
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_five_dialogue_3_BFlow"), TutorialAvatarImages.Marshall, false);
        // The overlay is created with null instead of a UI object.
        TutorialManager.Instance.ShowUIOverlay(null);
        Match3Grid.Instance.PauseGame();
    }

    private void OnDialogClosed()
    {
        // Clearing CurrentState is the only action here; the cleanup of this chain lives in
        // OnExit.
        TutorialManager.Instance.CurrentState = null;
    }

    public void Next()
    {
    }

    public void OnExit()
    {
        TutorialManager.Instance.HideUIOverlay();
        

        Match3Grid.Instance.UnPauseGame();
        Match3Grid.Instance.GridInput.ShowHighlight = true;
        Match3Grid.Instance.ShowHints = true;
        TutorialManager.Instance.EndTutorial();
    }
}

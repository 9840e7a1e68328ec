/*
 * Starts the world-map introduction. It switches on the highlight overlay, hides the avatar
 * container and shows a bottom dialog whose close callback is Next. Next hides a dialog and sets
 * IntroductionToGameTutoriallSecondState as the current state.
 */
using UnityEngine;

public class IntroductionToGameTutorial : ITutorialState
{
    GameObject Button;
    Transform oldButtonParent;
    Transform oldAvatarParent;

    public void OnEnter()
    {
        WorldMapUI.Instance.TutorialPanel.HighlightOverlay.SetActive(true);
        GameObject avatarContainer = TutorialManager.Instance.GetAvatarContainer();
        // The avatar stays hidden through the dialog steps until
        // IntroductionToGameTutoriallFourthState turns it back on.
        avatarContainer.SetActive(false);
        WorldMapUI.Instance.TutorialPanel.TutorialDialogBottom.Show(Next, LocalizationManager.GetString("tutorial_introduction_to_game_1"), TutorialAvatarImages.Ellie);
    }

    public void Next()
    {
        WorldMapUI.Instance.TutorialPanel.TutorialDialogMiddle.Hide();
        TutorialManager.Instance.CurrentState = new IntroductionToGameTutoriallSecondState();
    }

    public void OnExit()
    {
    }
}

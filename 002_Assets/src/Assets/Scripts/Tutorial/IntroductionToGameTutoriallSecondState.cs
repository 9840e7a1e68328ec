/*
 * Second world-map introduction step: shows a bottom dialog whose close callback Next hides a
 * dialog and moves to IntroductionToGameTutoriallThirdState.
 */
using UnityEngine;

public class IntroductionToGameTutoriallSecondState : ITutorialState
{
    public void OnEnter()
    {
        WorldMapUI.Instance.TutorialPanel.TutorialDialogBottom.Show(Next, LocalizationManager.GetString("tutorial_introduction_to_game_2"), TutorialAvatarImages.Ellie);
    }

    public void Next()
    {
        WorldMapUI.Instance.TutorialPanel.TutorialDialogMiddle.Hide();
        TutorialManager.Instance.CurrentState = new IntroductionToGameTutoriallThirdState();
    }

    public void OnExit()
    {
    }
}

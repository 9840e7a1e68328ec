/*
 * Third world-map introduction step: shows a bottom dialog with a different avatar, and its close
 * callback Next moves to IntroductionToGameTutoriallFourthState.
 */
using UnityEngine;

public class IntroductionToGameTutoriallThirdState : ITutorialState
{
    public void OnEnter()
    {
        WorldMapUI.Instance.TutorialPanel.TutorialDialogBottom.Show(Next, LocalizationManager.GetString("tutorial_introduction_to_game_3"), TutorialAvatarImages.CandyKing);
    }

    public void Next()
    {
        WorldMapUI.Instance.TutorialPanel.TutorialDialogMiddle.Hide();
        TutorialManager.Instance.CurrentState = new IntroductionToGameTutoriallFourthState();
    }

    public void OnExit()
    {
    }
}

/*
 * On entry it shows the world map's pre-level screen, passing 14. Next advances to
 * SecondaryMechanicTutorialSixthState, and nothing happens on exit.
 */
using UnityEngine;

public class SecondaryMechanicTutorialFifthState3 : ITutorialState
{
    GameObject tutorialButton;
    Transform oldPositon;

    public void OnEnter() {
        WorldMapUI.Instance.PreLevelUI.Show(14);
    }

    public void Next()
    {
	    TutorialManager.Instance.CurrentState = new SecondaryMechanicTutorialSixthState();
    }

    public void OnExit() {
    }
}

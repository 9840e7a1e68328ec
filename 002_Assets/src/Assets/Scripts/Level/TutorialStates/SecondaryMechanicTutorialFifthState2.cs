/*
 * Does nothing on enter or exit; Next only advances to SecondaryMechanicTutorialFifthState3.
 */
using UnityEngine;

public class SecondaryMechanicTutorialFifthState2 : ITutorialState
{
    public void OnEnter() {
    }

    public void Next()
    {
	    TutorialManager.Instance.CurrentState = new SecondaryMechanicTutorialFifthState3();
    }

    public void OnExit() {
    }
}

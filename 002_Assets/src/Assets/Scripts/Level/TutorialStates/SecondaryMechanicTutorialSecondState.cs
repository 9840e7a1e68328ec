/*
 * Finds the secondary mechanic canvas, shows its overlay with a dialog on top, and asks
 * TutorialManager to wait for the next click. Next hides the dialog and moves on to
 * SecondaryMechanicTutorialThirdState.
 */
using UnityEngine;

public class SecondaryMechanicTutorialSecondState : ITutorialState
{
	SecondaryMechanicUI sm;
	
	public void OnEnter() {
        GameObject mechanicsMenu = GameObject.Find("SecondaryMechanicCanvas(Clone)");
		sm = mechanicsMenu.GetComponent<SecondaryMechanicUI>();
		sm.TutorialOverlay.SetActive(true);
		sm.TutorialOverlay.transform.SetAsLastSibling();
		sm.TutorialDialog.Show(null, LocalizationManager.GetString("tutorial_secondary_mechanic_2"), TutorialAvatarImages.Marshall);
		sm.TutorialDialog.transform.SetAsLastSibling();
		TutorialManager.Instance.WaitForNextClick();		
	}	

	public void Next()
	{
        sm.TutorialDialog.Hide();
        TutorialManager.Instance.CurrentState = new SecondaryMechanicTutorialThirdState();
	}

	public void OnExit() {    
	}		
}

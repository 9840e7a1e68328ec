/*
 * Shows the canvas overlay and a dialog, then raises the overlay, dialog, first bowl and first
 * recipe in that order, so among shared siblings the later ones draw on top. It then waits for a
 * click. Next hides the overlay and dialog and moves to SecondaryMechanicTutorialFourthState.
 */
using UnityEngine;

public class SecondaryMechanicTutorialThirdState : ITutorialState
{
	SecondaryMechanicUI sm;
	
	public void OnEnter() {
        GameObject mechanicsMenu = GameObject.Find("SecondaryMechanicCanvas(Clone)");
		sm = mechanicsMenu.GetComponent<SecondaryMechanicUI>();
		sm.TutorialOverlay.SetActive(true);
		sm.TutorialDialog.Show(null, LocalizationManager.GetString("tutorial_secondary_mechanic_3"), TutorialAvatarImages.Marshall);
		sm.TutorialOverlay.transform.SetAsLastSibling();
		sm.TutorialDialog.transform.SetAsLastSibling();
		sm.Bowl1.transform.SetAsLastSibling();
		sm.recipeUI1.transform.SetAsLastSibling();
		TutorialManager.Instance.WaitForNextClick();		
	}	

	public void Next()
	{
		sm.TutorialOverlay.SetActive(false);
        sm.TutorialDialog.Hide();
        TutorialManager.Instance.CurrentState = new SecondaryMechanicTutorialFourthState();
	}

	public void OnExit() {    
	}		
}

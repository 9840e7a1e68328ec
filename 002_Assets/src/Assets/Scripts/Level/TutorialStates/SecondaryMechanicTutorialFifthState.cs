/*
 * Finds the spawned secondary mechanic canvas by name and brings the overlay, the first bowl, the
 * dialog and the pointer to the front, with the pointer placed by the bowl. Next moves to
 * SecondaryMechanicTutorialFifthState2, and OnExit hides the dialog.
 */
using UnityEngine;

public class SecondaryMechanicTutorialFifthState : ITutorialState
{
	SecondaryMechanicUI sm;

    public void OnEnter() {
        GameObject mechanicsMenu = GameObject.Find("SecondaryMechanicCanvas(Clone)");
        sm = mechanicsMenu.GetComponent<SecondaryMechanicUI>();
		sm.TutorialOverlay.SetActive(true);
		sm.TutorialOverlay.transform.SetAsLastSibling();
        sm.Bowl1.transform.SetAsLastSibling();
        sm.TutorialDialog.Show(null, LocalizationManager.GetString("tutorial_secondary_mechanic_5"), TutorialAvatarImages.Marshall, true);
		sm.TutorialDialog.transform.SetAsLastSibling();
		sm.TutorialPointer.SetActive(true);
		RectTransform p = sm.TutorialPointer.GetComponent<RectTransform>();
		// The pointer is offset from the bowl by 0.4 to the right and 1 down.
		p.position = sm.Bowl1.transform.position + new Vector3(0.4f, -1f, sm.Bowl1.transform.position.z);
    }

    public void Next()
    {
	    TutorialManager.Instance.CurrentState = new SecondaryMechanicTutorialFifthState2();
    }

    public void OnExit() {
        sm.TutorialDialog.gameObject.SetActive(false);
    }        
}

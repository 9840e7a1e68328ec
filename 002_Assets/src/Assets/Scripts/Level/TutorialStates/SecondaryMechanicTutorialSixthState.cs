/*
 * Highlights the third boost on the pre-level screen. The overlay and pointer are moved under that
 * boost's parent, the pointer sits beside the boost, and the boost and dialog are raised to the
 * top. Next finds PreLevelUI by name again, hides the overlay, dialog and pointer, and moves to
 * SecondaryMechanicTutorialSeventhState.
 */
using UnityEngine;

public class SecondaryMechanicTutorialSixthState : ITutorialState
{
    GameObject boosterButton;
    Transform oldPositon;

    public void OnEnter() {
        WorldMapUI.Instance.TutorialPanel.HighlightOverlay.SetActive(true);

        PreLevelUI preLevelUI = GameObject.Find("PreLevelUI").GetComponent<PreLevelUI>();
		preLevelUI.TutorialOverlay.transform.SetParent( preLevelUI.Boosts[2].transform.parent );
		preLevelUI.TutorialOverlay.transform.SetAsLastSibling();
        preLevelUI.TutorialOverlay.SetActive(true);
        preLevelUI.TutorialPointer.SetActive(true);
		preLevelUI.TutorialPointer.transform.SetParent( preLevelUI.Boosts[2].transform.parent );
        // The pointer is placed 90 local units to the right of the boost, at its height.
        // localPosition is set after the reparenting, so the values are in the new parent's space.
        preLevelUI.TutorialPointer.transform.localPosition = new Vector3(preLevelUI.Boosts[2].transform.localPosition.x + 90, preLevelUI.Boosts[2].transform.localPosition.y, 0);
        preLevelUI.TutorialPointer.transform.SetAsLastSibling();
		preLevelUI.Boosts[2].transform.SetAsLastSibling();
		preLevelUI.TutorialDialog.Show(null, LocalizationManager.GetString("tutorial_secondary_level_1"), TutorialAvatarImages.Marshall, true);
    }

    public void Next()
    {
        PreLevelUI preLevelUI = GameObject.Find("PreLevelUI").GetComponent<PreLevelUI>();
        preLevelUI.TutorialOverlay.SetActive(false);
        preLevelUI.TutorialDialog.gameObject.SetActive(false);
		preLevelUI.TutorialPointer.SetActive(false);		
	    TutorialManager.Instance.CurrentState = new SecondaryMechanicTutorialSeventhState();
    }

    public void OnExit() {
    }        
}

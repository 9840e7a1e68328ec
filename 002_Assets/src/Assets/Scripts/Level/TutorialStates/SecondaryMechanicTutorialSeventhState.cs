/*
 * Moves the pre-level screen's overlay and pointer under the play button's parent, points at the
 * button, and raises the button and the dialog above the overlay. Next only clears
 * TutorialManager's SecondaryMechanicTutorialIsPlaying flag and sets no further state.
 */
using UnityEngine;

public class SecondaryMechanicTutorialSeventhState : ITutorialState
{
    GameObject playButton;
    Transform oldPositon;

    public void OnEnter() 
    {
        PreLevelUI preLevelUI = GameObject.Find("PreLevelUI").GetComponent<PreLevelUI>();
		playButton = preLevelUI.PlayButton;
		
		// Sharing the button's parent lets sibling order decide what draws above the overlay.
		preLevelUI.TutorialOverlay.transform.SetParent( playButton.transform.parent );
		preLevelUI.TutorialOverlay.transform.SetAsLastSibling();
        preLevelUI.TutorialOverlay.SetActive(true);
		preLevelUI.TutorialPointer.transform.SetParent( playButton.transform.parent );
        // The pointer sits 150 local units to the right of the play button, at the same height.
        preLevelUI.TutorialPointer.transform.localPosition = new Vector3(playButton.transform.localPosition.x + 150, playButton.transform.localPosition.y, 0);
        preLevelUI.TutorialPointer.transform.SetAsLastSibling();
        preLevelUI.TutorialPointer.SetActive(true);
        playButton.transform.SetAsLastSibling();
        preLevelUI.TutorialDialog.Show(null, LocalizationManager.GetString("tutorial_secondary_level_2"), TutorialAvatarImages.Marshall, true);
		preLevelUI.TutorialDialog.transform.SetAsLastSibling();
    }

    public void Next()
    {
        TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying = false;										
    }

    public void OnExit() {
    }        
}

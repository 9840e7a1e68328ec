/*
 * First world-map step of the secondary mechanic tutorial. A copy of the secondary mechanics
 * button is placed above a highlight overlay with its pointer showing, under a dialog that has no
 * close callback. Next tears all of this down and moves to SecondaryMechanicTutorialSecondState.
 * Hide does the same teardown but sets no new state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecondaryMechanicTutorial : ITutorialState
{
	public static bool HideUntilNextSession = false;
	
	GameObject duplicate;
    SecondaryMechanicPanel smp;
	
	public void OnEnter() {
        WorldMapUI.Instance.TutorialPanel.HighlightOverlay.SetActive(true);
		duplicate = WorldMapUI.Instance.SecondaryMechanicsButton;
		duplicate = (GameObject)GameObject.Instantiate(WorldMapUI.Instance.SecondaryMechanicsButton, WorldMapUI.Instance.SecondaryMechanicsButton.transform.position, Quaternion.identity);
		// The copy is reparented to the world map root and made last sibling so it draws above the
		// overlay. Scale is reset to one because setting transform.parent keeps the world scale,
		// which can change the local scale.
		duplicate.transform.parent = WorldMapUI.Instance.gameObject.transform;
		duplicate.transform.localScale = Vector3.one;
		duplicate.transform.SetAsLastSibling();
        smp = duplicate.GetComponent<SecondaryMechanicPanel>();
        smp.Pointer.SetActive(true);

        WorldMapUI.Instance.TutorialPanel.TutorialDialogMiddle
            .Show(null, LocalizationManager.GetString("tutorial_secondary_mechanic_1"), TutorialAvatarImages.Marshall, true);
	}	

	public void Next()
	{
        WorldMapUI.Instance.TutorialPanel.HighlightOverlay.SetActive(false);
        WorldMapUI.Instance.TutorialPanel.TutorialDialogMiddle.Hide();
		GameObject.Destroy(duplicate);
        smp.Pointer.SetActive(false);
        TutorialManager.Instance.CurrentState = new SecondaryMechanicTutorialSecondState();
	}

    public void Hide () {
        WorldMapUI.Instance.TutorialPanel.HighlightOverlay.SetActive(false);
        WorldMapUI.Instance.TutorialPanel.TutorialDialogMiddle.Hide();
        GameObject.Destroy(duplicate);
        smp.Pointer.SetActive(false);
    }
	
	public void OnExit() {    
	}
}

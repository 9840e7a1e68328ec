/*
 * Last world-map introduction step. OnEnter unlocks scrolling, shows the avatar and lifts the
 * avatar and the level-1 button out of their parents under WorldMapUI so they sit above the
 * overlay. It then shows a dialog and places a pointer at the button. Next undoes this: it hides
 * the dialog, overlay and pointer, returns both objects to their saved parents, shows the hidden
 * world-map panels and records in PlayerPrefs that the first play is done.
 */
using UnityEngine;

public class IntroductionToGameTutoriallFourthState : ITutorialState
{
    GameObject Avatar;
    GameObject Button;
    Transform oldButtonParent;
    Transform oldAvatarParent;

    public void OnEnter()
    {
        WorldMediator.Instance.WorldScrollLocked = false;
        Avatar = TutorialManager.Instance.GetAvatarContainer();
        Avatar.SetActive(true);

        // GameObject.Find only returns active objects, so this lookup relies on the
        // SetActive(true) just above; the found object must carry a WorldAvatar component.
        Avatar = GameObject.Find("AvatarContainer");
        WorldAvatar avatar = Avatar.GetComponent<WorldAvatar>();
        LevelButton button = avatar.FindLevelButton(1);
        Button = button.gameObject;

        // The parent is saved before reparenting so Next can put the button back.
        oldButtonParent = Button.transform.parent;
        Button.transform.parent = WorldMapUI.Instance.gameObject.transform;
        // Keeps x and y but sets local z to 0 under the new parent.
        Button.transform.localPosition = new Vector3(Button.transform.localPosition.x, Button.transform.localPosition.y, 0f);
        Button.transform.SetAsLastSibling();

        oldAvatarParent = Avatar.transform.parent;
        Avatar.transform.parent = WorldMapUI.Instance.gameObject.transform;
        Avatar.transform.localPosition = new Vector3(Avatar.transform.localPosition.x, Avatar.transform.localPosition.y, 0f);
        Avatar.transform.SetAsLastSibling();

        // Shown with a null callback, so closing this dialog does not call Next.
        WorldMapUI.Instance.TutorialPanel.TutorialDialogMiddle.Show(null, LocalizationManager.GetString("tutorial_introduction_to_game_4"), TutorialAvatarImages.Ellie, true);

        // The pointer is placed only when an active object named "LevelButton1" exists; otherwise
        // it stays hidden.
        GameObject currentLevelButton = GameObject.Find("LevelButton1");
        if (currentLevelButton != null)
        {
            // Offsets the pointer from the button's world position: a button at (2.0, 3.0, z) puts
            // the pointer at (1.9, 3.8, z).
            WorldMapUI.Instance.TutorialPanel.Pointer.transform.position = new Vector3(currentLevelButton.transform.position.x - 0.1f, currentLevelButton.transform.position.y + 0.8f, currentLevelButton.transform.position.z);
            // Rotate is relative, so each entry adds another 90 degrees to whatever rotation the
            // pointer already has.
            WorldMapUI.Instance.TutorialPanel.Pointer.transform.Rotate(Vector3.forward, 90.0f);
            WorldMapUI.Instance.TutorialPanel.Pointer.SetActive(true);
        }
    }

    public void Next()
    {
        WorldMapUI.Instance.TutorialPanel.TutorialDialogMiddle.Hide();
        WorldMapUI.Instance.TutorialPanel.HighlightOverlay.SetActive(false);
        TutorialManager.Instance.IntroductionToGameTutorialIsPlaying = false;
        // PlayerPrefs persists across sessions, so the "FirstTimePlayGame" key stays "false" after
        // the game restarts.
        PlayerPrefs.SetString("FirstTimePlayGame", "false");
        AdventureFrameworkGrandWizard.Instance.ShowIntroDebug = false;
        // Restores the saved parents; the local z goes to 4 for the avatar and -2 for the button
        // rather than to the values they had before.
        Avatar.transform.parent = oldAvatarParent;
        Avatar.transform.localPosition = new Vector3(Avatar.transform.localPosition.x, Avatar.transform.localPosition.y, 4f);
        Button.transform.parent = oldButtonParent;
        Button.transform.localPosition = new Vector3(Button.transform.localPosition.x, Button.transform.localPosition.y, -2f);
        WorldMapUI.Instance.LifePanelButton.SetActive(true);
        WorldMapUI.Instance.CoinsPanel.SetActive(true);
        WorldMapUI.Instance.SecondaryMechanicsPanel.SetActive(true);
        WorldMapUI.Instance.BottomBackDrop.SetActive(true);
        WorldMapUI.Instance.TutorialPanel.Pointer.SetActive(false);
    }

    public void OnExit()
    {
    }
}

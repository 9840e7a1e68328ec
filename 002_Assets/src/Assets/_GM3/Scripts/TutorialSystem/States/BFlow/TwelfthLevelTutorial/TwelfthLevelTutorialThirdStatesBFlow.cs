/*
 * Points at the boss health bar while the game is paused. The bar is excluded from the overlay,
 * the shared finger pointer is moved under it, and a middle dialog explains it. Closing the dialog
 * removes the overlay, restores the bar's parent, hides the pointer and hands over to the fourth
 * B-flow step; the unpause in OnExit runs before that step enters.
 */
using UnityEngine;

public class TwelfthLevelTutorialThirdStateBFlow : ITutorialState
{
    private GameObject healthBar;
    private GameObject fingerPointer;

    public void OnEnter()
    {
        Match3Grid.Instance.PauseGame();
        healthBar = UIIngame.Instance.UIBosses.HealthBarBoss;
        TutorialManager.Instance.ShowUIOverlay(healthBar);
        fingerPointer = UIIngame.Instance.UiTutorialPanel.FingerPointer;
        fingerPointer.transform.SetParent(healthBar.transform);
        RectTransform fingerPointerRT = fingerPointer.GetComponent<RectTransform>();
        // The pointer is placed relative to the health bar: rotated 225 degrees about z, offset
        // 100 right and 110 up, and shrunk to 0.8 scale.
        fingerPointerRT.localEulerAngles = new Vector3(0, 0, 225);
        fingerPointerRT.localPosition = new Vector3(100, 110, 0);
        fingerPointer.transform.localScale = Vector3.one * 0.8f;
        fingerPointer.SetActive(true);
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_twelve_dialogue_3_B_Flow"), TutorialAvatarImages.Marshall);
    }

    private void OnDialogClosed()
    {
        TutorialManager.Instance.HideUIOverlay();
        UIIngame.Instance.RevertHealthBarParent(healthBar);
        fingerPointer.SetActive(false);
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Hide();
        TutorialManager.Instance.CurrentState = new TwelfthLevelTutorialfourthStateBFlow();
        
    }

    public void Next()
    {

    }

    public void OnExit()
    {
        Match3Grid.Instance.UnPauseGame();
    }
}

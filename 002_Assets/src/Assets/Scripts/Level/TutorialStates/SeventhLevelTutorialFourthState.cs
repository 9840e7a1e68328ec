/*
 * Turns off grid highlighting and spotlights the build bridge panel under a dialog. Closing the
 * dialog clears CurrentState and hides the dialog and overlay. OnExit restores hints and grid
 * highlighting, sends the tutorial panel back to first sibling and ends the tutorial.
 */
using UnityEngine;

public class SeventhLevelTutorialFourthState : ITutorialState
{   
    public void OnEnter()
    {
        Match3Grid.Instance.GridInput.ShowHighlight = false;
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Show(OnDialogClosed, LocalizationManager.GetString("tutorial_seven_dialogue_4"), TutorialAvatarImages.Marshall);
        
        TutorialManager.Instance.ShowUIOverlay(UIIngame.Instance.UIBuildBridgePanel.gameObject);
    }
    
    void OnDialogClosed()
    {
        TutorialManager.Instance.CurrentState = null;                      
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddle.Hide();      
        TutorialManager.Instance.HideUIOverlay();
    }

    public void Next()
    {
        
    }

    public void OnExit() {
        Match3Grid.Instance.ShowHints = true;        
        TutorialManager.Instance.SetPanelAsFirstSibling();
        TutorialManager.Instance.EndTutorial();
        Match3Grid.Instance.GridInput.ShowHighlight = true;
    }
}

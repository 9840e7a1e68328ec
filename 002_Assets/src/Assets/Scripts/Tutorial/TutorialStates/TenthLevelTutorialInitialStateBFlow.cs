/*
 * Runs the level-ten Tap-booster tutorial in four states chained through
 * TutorialManager.Instance.CurrentState. The first makes sure a Tap boost exists and shows a
 * dialog over the targets and moves panels. The second raises the booster with a finger pointer
 * and advances only through Next. The third locks the grid to grid[4][4] and advances on
 * RoundComplete, and the fourth shows a last dialog and records in PlayerPrefs that the tutorial
 * was shown. The grid is paused in the first state, unpaused in the second state's OnExit and
 * paused again for the fourth.
 */
using Assets.Account;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TenthLevelTutorialInitialStateBFlow : ITutorialState
{
    public TenthLevelTutorialInitialStateBFlow()
    {
    }
    public void OnEnter()
    {
        TutorialManager.Instance.StartTutorial();
        Match3Grid.Instance.PauseGame();
        Match3Grid.Instance.ShowHints = false;

        // With zero Tap boosts, one is added to the account and BoostIsUppdated is passed as the
        // callback; with one or more, nothing is added.
        if (CBBoostManager.Instance.GetAmountOfBoosts(IngameBoosts.Tap) < 1)
        {
            Account.Instance.User.AddBoost(IngameBoosts.Tap.Id(), TutorialManager.Instance.BoostIsUppdated);
        }

        var objectsToShow = new List<GameObject>
        {
            UIIngame.Instance.UiTutorialPanel.gameObject,
            UIIngame.Instance.UITargets.gameObject,
            UIIngame.Instance.UIMoves.gameObject
        };

        // The targets and moves panels shown here get their parents reverted in OnDialogClosed.
        UIIngame.Instance.ShowOverlay(objectsToShow);

        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(OnDialogClosed,
            LocalizationManager.GetString("tutorial_ten_dialogue_1_BFlow"),
            TutorialAvatarImages.Ellie, false);
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.HideUIOverlay();
        UIIngame.Instance.RevertTargetPanelParent();
        UIIngame.Instance.RevertMovesPanelParent();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();

        TutorialManager.Instance.CurrentState = new TenLevelTutorialSecondStateBFlow();
    }


    public void Next()
    {
    }

    /// <summary>
    /// OnExit is empty, so the pause from OnEnter lasts into TenLevelTutorialSecondStateBFlow,
    /// whose OnExit lifts it.
    /// </summary>
    public void OnExit()
    {
    }
}



public class TenLevelTutorialSecondStateBFlow : ITutorialState
{
    GameObject booster;
    GameObject fingerPointer;
    Transform fingerPointerParent;
    UIBooster uiBooster;
    Button button;

    public TenLevelTutorialSecondStateBFlow()
    {
    }
    public void OnEnter()
    {      
        // Boosters[1] is the second booster slot; its parent object is raised over the overlay and
        // has its parent reverted in Next.
        booster = UIIngame.Instance.UIBoosts.Boosters[1].transform.parent.gameObject;
        button = booster.GetComponentInChildren<Button>();
        button.interactable = true;
        uiBooster = booster.GetComponentInChildren<UIBooster>();

        fingerPointer = UIIngame.Instance.UiTutorialPanel.FingerPointer;
        TutorialManager.Instance.ShowUIOverlay(booster);


        // The pointer's original parent is stored so Next can put it back after the pointer has
        // been moved onto the booster.
        fingerPointerParent = UIIngame.Instance.UiTutorialPanel.FingerPointer.transform.parent;
        fingerPointer.transform.SetParent(booster.transform);

        var rt = fingerPointer.GetComponent<RectTransform>();
        rt.localEulerAngles = new Vector3(0, 0, 225);
        rt.localPosition = new Vector3(30, 135, 0);
        fingerPointer.transform.localScale = Vector3.one * .8f;
        fingerPointer.SetActive(true);


        // No close callback is passed and OnDialogClosed stays empty; this state moves on only
        // when Next is called.
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(null,
            LocalizationManager.GetString("tutorial_ten_dialogue_2_BFlow"),
            TutorialAvatarImages.Ellie, true);
    }

    void OnDialogClosed()
    {
        
    }


    public void Next()
    {

        TutorialManager.Instance.HideUIOverlay();
        UIIngame.Instance.RevertBoosterParent(booster);
        uiBooster.ActivateTutorialBooster(IngameBoosts.Tap);
        button.interactable = false;

        // The pointer goes back under fingerPointerParent before the third state repositions it,
        // so that state's anchor, position and scale apply in that parent's space.
        fingerPointer.transform.SetParent(fingerPointerParent);
        fingerPointer.SetActive(false);
     
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();

        TutorialManager.Instance.CurrentState = new TenLevelTutorialThirdStateBFlow();
    }

    public void OnExit()
    {
        Match3Grid.Instance.UnPauseGame();
        
    }
}

public class TenLevelTutorialThirdStateBFlow : ITutorialState
{
    public TenLevelTutorialThirdStateBFlow()
    {
    }

    public void OnEnter()
    {
        Match3Grid.Instance.RoundComplete += RoundComplete;
        var rt = UIIngame.Instance.UiTutorialPanel.FingerPointer.GetComponent<RectTransform>();
        rt.anchorMin = new Vector2(0.5f, 0.5f);
        rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.pivot = new Vector2(0, 1);

        rt.localEulerAngles = new Vector3(0, 0, 225);
        rt.localPosition = new Vector3(40, -10, 0);

        UIIngame.Instance.UiTutorialPanel.FingerPointer.transform.localScale = Vector3.one * .6f;

        UIIngame.Instance.UiTutorialPanel.FingerPointer.SetActive(true);

        // A single tile with DragDirection.NONE and no partner tile is passed, so no swap pair is
        // defined.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[4][4], DragDirection.NONE,
            null, DragDirection.NONE);
        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile> { Match3Grid.Instance.grid[4][4] });
        UIIngame.Instance.UiTutorialPanel.ShowOnPosition(0.07f, 0.25f, null,
            LocalizationManager.GetString("tutorial_ten_dialogue_3_BFlow"),
            TutorialAvatarImages.Ellie, true);
    }

    void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new TenLevelTutorialFourthStateBFlow();
    }



    public void Next()
    {

    }

    public void OnExit()
    {
        Match3Grid.Instance.RoundComplete -= RoundComplete;
    }
}

public class TenLevelTutorialFourthStateBFlow : ITutorialState
{
    GameObject booster;
    UIBooster uiBooster;
    Button button;

    public TenLevelTutorialFourthStateBFlow()
    {
    }

    public void OnEnter()
    {
        Match3Grid.Instance.PauseGame();
        // Looks up the same booster slot as the second state, so OnDialogClosed reverts the parent
        // of the object raised here.
        booster = UIIngame.Instance.UIBoosts.Boosters[1].transform.parent.gameObject;
        button = booster.GetComponentInChildren<Button>();
        uiBooster = booster.GetComponentInChildren<UIBooster>();
        TutorialManager.Instance.ShowUIOverlay(booster);
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Show(OnDialogClosed,
            LocalizationManager.GetString("tutorial_ten_dialogue_4_BFlow"),
            TutorialAvatarImages.Ellie, false);
    }

    void OnDialogClosed()
    {
        TutorialManager.Instance.HideUIOverlay();
        UIIngame.Instance.UiTutorialPanel.TutorialDialogMiddleTop.Hide();
        UIIngame.Instance.RevertBoosterParent(booster);
        TutorialManager.Instance.CurrentState = null;
    }
    public void Next()
    {
    }

    public void OnExit()
    {
        // For LevelNumber 10 the key is "Tutorial10HasBeenShown", stored with the value "true".
        PlayerPrefs.SetString("Tutorial" + Match3Grid.Instance.currentLevel.LevelNumber + "HasBeenShown", "true");

        TutorialManager.Instance.EndTutorial();
        Match3Grid.Instance.ShowHints = false;
        Match3Grid.Instance.UnPauseGame();
    }
}

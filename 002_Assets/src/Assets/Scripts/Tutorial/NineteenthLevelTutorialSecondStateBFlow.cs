/*
 * Second nineteenth-level BFlow step. It re-anchors the finger pointer, locks input to the single
 * tile grid[4][4], highlights it and shows a dialog. When the round completes, it unlocks the grid
 * and moves to NineteenthLevelTutorialThirdStateBFlow. OnExit removes the RoundComplete handler so
 * it fires only for this state.
 */
using System.Collections.Generic;
using UnityEngine;

public class NineteenthLevelTutorialSecondStateBFlow : ITutorialState
{
    public void OnEnter()
    {
        Match3Grid.Instance.RoundComplete += RoundComplete;

        RectTransform rt = UIIngame.Instance.UiTutorialPanel.FingerPointer.GetComponent<RectTransform>();

        // Anchors at the parent's centre with the pivot at the top-left corner, so the local
        // position below is measured from the centre.
        rt.anchorMin = new Vector2(0.5f, 0.5f);
        rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.pivot = new Vector2(0f, 1f);
        rt.localEulerAngles = new Vector3(0, 0, 225);
        // The pointer is turned 225 degrees, offset 40 right and 10 down, and drawn at 0.6 scale,
        // smaller than the 0.8 used on the booster.
        rt.localPosition = new Vector3(40, -10, 0);

        UIIngame.Instance.UiTutorialPanel.FingerPointer.transform.localScale = Vector3.one * 0.6f;
        UIIngame.Instance.UiTutorialPanel.FingerPointer.SetActive(true);

        // Only one tile is given, with no drag direction and no partner, because this step is
        // about using a booster on the tile rather than swapping.
        Match3Grid.Instance.GridInput.LockDownGrid(Match3Grid.Instance.grid[4][4], DragDirection.NONE, null, DragDirection.NONE);

        TutorialManager.Instance.HighlightTiles(new List<M3BaseTile>() { Match3Grid.Instance.grid[4][4] });

        UIIngame.Instance.UiTutorialPanel.TutorialDialogTopRight.Show(null, LocalizationManager.GetString("tutorial_nineteen_dialogue_2_bflow"), TutorialAvatarImages.Marshall, true);
    }

    private void RoundComplete()
    {
        Match3Grid.Instance.GridInput.UnlockGrid();
        TutorialManager.Instance.CurrentState = new NineteenthLevelTutorialThirdStateBFlow();
    }

    public void Next()
    {
    }

    public void OnExit()
    {
        Match3Grid.Instance.RoundComplete -= RoundComplete;
    }
}

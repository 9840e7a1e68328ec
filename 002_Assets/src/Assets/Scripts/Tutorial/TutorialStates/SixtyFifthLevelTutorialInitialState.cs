/*
 * Opens the level-sixty-five tutorial: it pauses the grid, hides hints, highlights the tile under
 * each ToffeeTile, then waits about 1.6 seconds in a coroutine before handing over to
 * SixtyFifthLevelTutorialSecondState. OnExit does nothing, so the pause and highlight carry into
 * the next state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SixtyFifthLevelTutorialInitialState : ITutorialState 
{
    List<GameObject> effects = new List<GameObject>();
    public float CountDown = 1f;

    public void OnEnter()
    {
        TutorialManager.Instance.StartTutorial();
        Match3Grid.Instance.ShowHints = false;
        Match3Grid.Instance.PauseGame();

        var tilesToHighlight = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<ToffeeTile>().Select(t => t.UnderlyingTile).ToList();
        TutorialManager.Instance.HighlightTiles(tilesToHighlight);
        // The coroutine runs on TutorialManager, not on this plain object.
        TutorialManager.Instance.StartCoroutine(Exit());
    }

    IEnumerator Exit()
    {
        yield return new WaitForSeconds(.6f);
        CountDown = 1f;

        while(CountDown > 0)
        {
            CountDown -= Time.deltaTime;
            yield return null;
        }
        TutorialManager.Instance.CurrentState = new SixtyFifthLevelTutorialSecondState();
    }

    public void Next()
    {
    }

    public void OnExit()
    {
    }
}

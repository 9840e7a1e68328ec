/*
 * Shows how many locks remain. UpdateLocksLeft counts the LockTile components under the grid's
 * tile container that are not destroyed and displays "x" plus that count.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UILockPanel : MonoBehaviour
{
    public Text NumLeftText;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void UpdateLocksLeft()
    {
        int num = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<LockTile>().Count(t => !t.IsDestroyed);
        NumLeftText.text = "x" + Mathf.Max(0, num);
    }
}

/*
 * Displays the moves left as a plain number and can show or hide its own panel object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMoves : MonoBehaviour
{
    public Text movesLeft;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void UpdateMovesLeft(int moves)
    {
        movesLeft.text = moves.ToString();
    }

    public void HideObject()
    {
        gameObject.SetActive(false);
    }
}

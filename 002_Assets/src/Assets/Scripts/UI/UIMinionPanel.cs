/*
 * Shows how many minions are left to collect as "x" plus a count, which Show sets and
 * UpdateMinionsToCollect lowers by one per call.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMinionPanel : MonoBehaviour
{
    public Text NumLeftText;
    int minionsToCollect;

    public void Show(int amount)
    {
        minionsToCollect = amount;
        gameObject.SetActive(true);
        UpdateNumLeftText();
    }

    void UpdateNumLeftText()
    {
        NumLeftText.text = "x" + minionsToCollect;
    }

    public void UpdateMinionsToCollect()
    {
        // The count drops before the text is built, so from 3 this shows "x2".
        NumLeftText.text = "x" + --minionsToCollect;
    }
}

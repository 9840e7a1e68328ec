/*
 * Shows the villager panel and writes the remaining count after an "x".
 */
using UnityEngine;
using UnityEngine.UI;

public class UIVillagersPanel : MonoBehaviour
{
    public Text NumLeftText;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void UpdateVillagersLeft(int villagersLeft)
    {
        // Negative counts are shown as x0.
        NumLeftText.text = "x" + Mathf.Max(0, villagersLeft);
    }

}

/*
 * Shows one objective row with its description and turns on exactly one of the two checkbox
 * images: checked when success is true, unchecked otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameSuccessObjective : MonoBehaviour
{
    public Text Description;
    public Image CheckedCheckbox;
    public Image UncheckedCheckbox;

    public void Show(string description, bool success)
    {
        this.gameObject.SetActive(true);
        this.Description.text = description;
        if (success)
        {
            this.CheckedCheckbox.gameObject.SetActive(true);
            this.UncheckedCheckbox.gameObject.SetActive(false);
        }
        else
        {
            this.UncheckedCheckbox.gameObject.SetActive(true);
            this.CheckedCheckbox.gameObject.SetActive(false);
        }
    }
}

/*
 * Activates this objective row and shows the given description text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameSoCloseObjective : MonoBehaviour
{
    public Text Description;

    public void Show(string description)
    {
        this.gameObject.SetActive(true);
        this.Description.text = description;
    }
}

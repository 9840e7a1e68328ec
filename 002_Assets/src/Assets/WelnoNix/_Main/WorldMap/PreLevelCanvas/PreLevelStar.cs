/*
 * Shows one star as earned or not by switching between its Active and InActive objects.
 */
using UnityEngine;

public class PreLevelStar : MonoBehaviour
{
    public GameObject Active;
    public GameObject InActive;

    public void Show()
    {
        Active.SetActive(true);
        InActive.SetActive(false);
    }

    public void Hide()
    {
        Active.SetActive(false);
        InActive.SetActive(true);
    }
}

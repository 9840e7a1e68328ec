/*
 * Holds one pre-game objective's Image and shows its object through Show.
 */
using UnityEngine;
using UnityEngine.UI;

class UIPreGameObjectivePanel : MonoBehaviour
{
    public Image Image;

    public void Show()
    {
        gameObject.SetActive(true);
    }
}

/*
 * Shows one treasure reward: Show writes the caption and turns on the icon object for the given
 * TreasureItem, and Destroy removes the object. HiddenTreasurePopup uses it both for the reveal
 * copies spawned in DoOneItem and for its fixed reward slots.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TreasureItemContainer : MonoBehaviour
{
    public Text ItemText;
    public GameObject Cross;
    public GameObject Swap;
    public GameObject ExtraMoves;
    public GameObject Hammer;
    public GameObject TwoExtraMoves;
    public GameObject ColorBomb;
    public GameObject CherryBomb;
    public GameObject Gems;
    public GameObject UnlimitedLife;
    public GameObject Chocolate;
    public GameObject SugarBowl;
    public GameObject CandyJar;

    /// <summary>
    /// Only the chosen icon is activated, and the others are left as they are. Toggling ItemText's
    /// object off and on reruns its components' OnDisable and OnEnable. An unlisted item throws.
    /// </summary>
    public void Show(TreasureItem treasureItem,string text = "")
    {
        // Sets the app-wide frame rate to 60 each time an item is shown.
        Application.targetFrameRate = 60;
        if (ItemText)
        {
            ItemText.text = text;
            ItemText.gameObject.SetActive(false);
            ItemText.gameObject.SetActive(true);
        }
        switch (treasureItem)
        {
            case TreasureItem.Cross:
                Cross.SetActive(true);
                break;
            case TreasureItem.Swap:
                Swap.SetActive(true);
                break;
            case TreasureItem.ExtraMoves:
                ExtraMoves.SetActive(true);
                break;
            case TreasureItem.Hammer:
                Hammer.SetActive(true);
                break;
            case TreasureItem.TwoExtraMoves:
                TwoExtraMoves.SetActive(true);
                break;
            case TreasureItem.ColorBomb:
                ColorBomb.SetActive(true);
                break;
            case TreasureItem.CherryBomb:
                CherryBomb.SetActive(true);
                break;
            case TreasureItem.Gems:
                Gems.SetActive(true);
                break;
            case TreasureItem.UnlimitedLife:
                UnlimitedLife.SetActive(true);
                break;
            case TreasureItem.Chocolate:
                Chocolate.SetActive(true);
                break;
            case TreasureItem.SugarBowl:
                SugarBowl.SetActive(true);
                break;
            case TreasureItem.CandyJar:
                CandyJar.SetActive(true);
                break;
            default:
                throw new ArgumentOutOfRangeException("treasureItem");
        }
        gameObject.SetActive(true);
    }

    /// <summary>
    /// DoOneItem in HiddenTreasurePopup waits until its spawned copy is destroyed, and this method
    /// does that.
    /// </summary>
    public void Destroy()
    {
        Destroy(gameObject);
    }
}

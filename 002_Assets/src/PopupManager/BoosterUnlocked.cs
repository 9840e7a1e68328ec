/*
 * Shows an unlocked booster: its sprite comes from GameLibrary by its unlocked image path, and its
 * text from the key new_unlocked_booster_ plus the booster name.
 */
using Match3.Core;
using UnityEngine;
using UnityEngine.UI;

public class BoosterUnlocked : UIBasePopupMenu
{
    public Image ImageItem;
    public Text DescriptionText;

    public void Show(IngameBoosts boost)
    {
        ImageItem.sprite = GameLibrary.Instance.Sprites[boost.ImagePathUnlocked()];
        DescriptionText.text = LocalizationManager.GetString("new_unlocked_booster_" + boost.ToString());
    }
}

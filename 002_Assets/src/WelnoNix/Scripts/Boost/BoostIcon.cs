/*
 * Chooses the unlocked or locked image path for the boost and shows the matching GameLibrary
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostIcon : MonoBehaviour
{
    public string Name;
    public Image BoostImage;
    public string Description;

    public void SetBoost(IngameBoosts boost)
    {
        var path = boost.IsUnlocked() ? boost.ImagePathUnlocked() : boost.ImagePathLocked();

        var sprite = GameLibrary.Instance.Sprites[path];

        this.BoostImage.sprite = sprite ;
    }
}

/*
 * Puts a friend's picture on the attached Image: Set passes the id and OnImageLoaded to the
 * inherited SetImage, and the callback turns the texture it gets into a sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GiftingFriendUser : FacebookFriendImage
{
    public void Set(string facebookId)
    {
        SetImage(facebookId, OnImageLoaded, false, null);
    }

    private void OnImageLoaded(Texture2D texture)
    {
        try
        {
            Image thisImage = GetComponent<Image>();
            // The sprite spans the whole texture with its pivot at the bottom-left corner; a null
            // texture throws here and only logs the warning below.
            var newSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            thisImage.sprite = newSprite;
        }
        catch
        {
            Debug.LogWarning("unable to set facebook image");
        }
    }
}

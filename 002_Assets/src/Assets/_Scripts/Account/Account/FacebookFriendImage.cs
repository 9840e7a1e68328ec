/*
 * Delivers a friend's profile texture to a callback. It tries once when SetImage is called, then
 * polls every frame in Update until a load succeeds.
 */
using UnityEngine;
using System;

public class FacebookFriendImage : MonoBehaviour
{
    private Action<Texture2D> onTextureLoaded;

    /// <summary>
    /// Reused across SetImage calls; TryLoadFriendImage fills its Texture when it returns true, and
    /// that texture is then handed to the callback.
    /// </summary>
    private FacebookProfileImage image = new FacebookProfileImage();

    private string facebookId;

    /// <summary>
    /// Set once the callback fires so Update stops polling; SetImage clears it for the next image.
    /// </summary>
    private bool hasTexture;

    public void SetImage(string facebookId, Action<Texture2D> onTextureLoaded, bool isInvitableFriend = false, string pictureUrl = null)
    {
        this.hasTexture = false;
        this.onTextureLoaded = onTextureLoaded;
        this.facebookId = facebookId;

        this.image.FacebookId = facebookId;
        this.image.Texture = null;
        this.image.IsInvitableFriend = isInvitableFriend;
        this.image.PictureUrl = pictureUrl;

        if (AdventureFrameworkGrandWizard.Instance.TryLoadFriendImage(this.image))
        {
            this.SetTexture(image.Texture);
        }
    }

    private void SetTexture(Texture2D tex)
    {
        this.hasTexture = true;
        this.onTextureLoaded(tex);
    }

    public void Update()
    {
        // No image has been requested yet, so there is nothing to poll.
        if (string.IsNullOrEmpty(this.image.FacebookId))
        {
            return;
        }

        if (this.hasTexture)
        {
            return;
        }

        if (AdventureFrameworkGrandWizard.Instance.TryLoadFriendImage(this.image))
        {
            this.SetTexture(image.Texture);
        }
    }
}

/*
 * Holds one profile picture's state; IsLoaded is true once a loader assigns Texture.
 */
using UnityEngine;

public class FacebookProfileImage
{
    public Texture2D Texture { get; set; }

    public string FacebookId { get; set; }

    public string PictureUrl { get; set; }

    public bool IsLoaded { get { return Texture != null; } }

    public bool IsInvitableFriend { get; set; }
}

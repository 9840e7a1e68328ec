/*
 * Plain data record for one friend, installed or invitable.
 */
using UnityEngine;

public class FacebookFriend
{
    public long Userid;

    public string FacebookId;

    public string Name;

    public bool IsInvitable;

    public string PictureURL;
}

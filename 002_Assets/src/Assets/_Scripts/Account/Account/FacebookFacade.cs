/*
 * Exposes the player's Facebook state and friend list to game code by combining the backend's
 * friend data with FacebookWrapper's. A connection flag is cached in a field and persisted in
 * UserPrefs. The Friends property builds a new merged list on every access, and every friend
 * lookup here goes through that property, so each lookup pays for a fresh build. App requests are
 * passed straight to FacebookWrapper along with the caller's delegate.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Sweet.AdventureFramework.Backend;
using FB = Facebook;

public class FacebookFacade : IFacebookFacade
{
    /// <summary>
    /// Tri-state cache of the "fbConnected" preference: -1 means not read yet, 1 means enabled, and
    /// any other value means disabled.
    /// </summary>
    private int enabled = -1;

    public void SetEnabled()
    {
        UserPrefs.SetInt("fbConnected", 1);
        this.enabled = 1;
    }

    public bool IsEnabled 
    {
        get
        {
            // The preference is read only on first access; SetEnabled writes 1 to both the field
            // and the preference, so later reads skip UserPrefs.
            if (this.enabled < 0)
            {
                this.enabled = UserPrefs.GetInt("fbConnected", 0);
            }
            return this.enabled == 1;
        }
    }

    public bool IsConnected 
    { 
        get 
        { 
            // All three must hold: the network is reachable, the backend is authenticated, and the
            // wrapper reports a Facebook session.
            return Application.internetReachability != NetworkReachability.NotReachable 
                && AdventureFrameworkGrandWizard.Instance.IsAuthenticated
                && FacebookWrapper.IsFacebookConnected;
        } 
    }

    public void Connect()
    {
        MetricsManager.SocialConnectFacebook();
        MetricsManager.UserFlowStepFacebookConnect();

        FacebookWrapper.FacebookConnect();
    }
    #region Friends

    public bool FriendsLoaded
    {
        // True once invitable friends have arrived or the wrapper has reported that there are
        // none, so an empty result after loading still counts as loaded.
        get { return FacebookWrapper.NonInstalledFriends.Count > 0 || FacebookWrapper.FoundNoInvitableFriends;
        }
    }

    public List<FacebookFriend> Friends
    {
        get
        {
            // Installed friends come first with their backend user ids; non-installed friends
            // follow with Userid -1 and IsInvitable set.
            var list = new List<FacebookFriend>();

            foreach (var item in AdventureFrameworkGrandWizard.Instance.Friends)
            {
                list.Add(new FacebookFriend()
                         {
                             Userid = item.UserId,
                             FacebookId = item.FacebookId,
                             Name = item.Name,
                             PictureURL = item.UserImage
                         });
            }

            foreach (var item in FacebookWrapper.NonInstalledFriends)
            {
                list.Add(new FacebookFriend()
                         {
                             Userid = -1,
                             FacebookId = item.Id,
                             Name = item.Name,
                             IsInvitable = true,
                             PictureURL = item.PictureUrl
                         });
            }

            return list;
        }
    }

    public List<string> GetFacebookIDsOnLevel(int levelNumber)
    {
        if (FacebookWrapper.FriendsOnLevelPositions.ContainsKey(levelNumber))
        {
            return FacebookWrapper.FriendsOnLevelPositions[levelNumber].Select(x => x.FacebookId).ToList();
        }

        // A level with no friend positions yields an empty list rather than null.
        return new List<string>();
    }

    public void SendAppRequest(List<string> friends, string message, Facebook.FacebookDelegate callback)
    {
        FacebookWrapper.SendAppRequest(friends.ToArray(), message, callback);
    }

    public FacebookFriend GetFriend(string facebookId)
    {
        return this.Friends.FirstOrDefault(f => f.FacebookId == facebookId);
    }

    public FacebookFriend GetFriend(long userId)
    {
        return this.Friends.FirstOrDefault(f => f.Userid == userId);
    }

    public List<FacebookFriend> GetFriendsFromUserIds(List<long> userIds)
    {
        // Invitable friends carry Userid -1, so a -1 in userIds matches all of them.
        return this.Friends.Where(f => userIds.Contains(f.Userid)).ToList();
    }
    #endregion
}

/*
 * Popup for inviting Facebook friends who do not play yet. Awake aborts through NoConnection when
 * offline. Otherwise it builds a FriendSelectorUI filtered to non-playing friends and records the
 * day the popup was shown. Invite sends at most one app request per popup for the selected ids.
 * OnInviteSent credits the invite when Facebook reports no error, then closes. Close also
 * dismisses the level-end popup when shown inside the match-3 scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class InviteFriendsUI : UIBasePopupMenu
{
    public FriendSelectorUI FriendSelectorPrefab;
    public Transform FriendSelectorContainer;

    private FriendSelectorUI friendSelector;
    private FriendSelectorLimitedUI friendSelectorLimited;
    private bool inviteSent;
    
    private void Awake()
    {
        // On failure base.Awake is skipped; the popup was already closed inside NoConnection.
        if (NoConnection())
        {
            return;
        }

        friendSelector = (FriendSelectorUI)Instantiate(FriendSelectorPrefab);
        friendSelector.transform.SetParent(FriendSelectorContainer);
        friendSelector.transform.localPosition = Vector3.zero;
        friendSelector.transform.localScale = Vector3.one;
        friendSelector.Init(null, false, false);
        friendSelector.FilterNonPlayingFriends();
        friendSelector.HideFilter();
        // Stores today's UTC date under this key as a short date string in the current culture's
        // format.
        PlayerPrefs.SetString("DateShowedInviteFriends", DateTime.UtcNow.ToShortDateString());
        // Base setup runs last, after the selector is in place.
        base.Awake();
    }

    private bool NoConnection()
    {
        if (!AdventureFrameworkGrandWizard.Instance.IsAuthenticated ||
            Application.internetReachability == NetworkReachability.NotReachable ||
            !Assets.Account.Account.Instance.Facebook.IsConnected)
        {
            GameObject popup = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connection = popup.GetComponent<ConnectionInfo>();

            // A missing Facebook connection wins over the other causes.
            if (!Assets.Account.Account.Instance.Facebook.IsConnected)
            {
                connection.Show(ConnectionType.NeedFacebook);
            }
            else
            {
                connection.Show(ConnectionType.NotConnected);
            }

            base.Close();
            return true;
        }
        return false;
    }

    public override void Close()
    {
        // Inside the match-3 scene, the level's success or failure popup is closed together with
        // this one, chosen by the level result.
        if (Application.loadedLevelName == "Match3Scene")
        {
            if (WorldMapProperites.DidLevelSucceed)
            {
                CandyBanditGame.Instance.CloseSuccsededPopup();
            }
            else
            {
                CandyBanditGame.Instance.CloseEndingPopUp();
            }
        }
        base.Close();
    }

    public void Invite()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable || !Assets.Account.Account.Instance.Facebook.IsConnected)
        {
            GameObject popup = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connection = popup.GetComponent<ConnectionInfo>();

            connection.Show(ConnectionType.NotConnected);
            return;
        }

        List<string> selectedFriends = friendSelector.GetSelectedFriends().Select(f => f.FacebookId).ToList();

        // An empty selection does nothing and leaves inviteSent false, so the player can pick
        // friends and try again.
        if (selectedFriends.Count == 0)
        {
            return;
        }

        // Blocks any second request from this popup once the first has been made.
        if (!inviteSent)
        {
            Assets.Account.Account.Instance.Facebook.SendAppRequest(selectedFriends, LocalizationManager.GetString("facebook_invite_message"), OnInviteSent);
            inviteSent = true;

        }
    }

    private void OnInviteSent(FBResult result)
    {
        if (Application.loadedLevelName == "Match3Scene")
        {
            if (WorldMapProperites.DidLevelSucceed)
            {
                CandyBanditGame.Instance.CloseSuccsededPopup();
            }
            else
            {
                CandyBanditGame.Instance.CloseEndingPopUp();
            }
        }
        Debug.Log("result.error" + result.Error);
        // A null Error counts as success and credits one invite, however many friends were
        // selected.
        if (result.Error == null)
        {
            Assets.Account.Account.Instance.User.HaveInvitedFriends(1);
        }
        Close();
    }

    private void OnRewardComplete(ShopResult result)
    {
        BuyCoinsPopup.IsCountingUp = true;

        Close();
    }
}

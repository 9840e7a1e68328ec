/*
 * Runs the gift flows by pairing Facebook app-request dialogs with the backend's
 * IngameRequestManager and GiftManager, and keeps pending gifts in UserPrefs as a delimited
 * string. Each public send or accept call stores its callback in one shared field, then opens a
 * dialog whose completion handler does the backend work and invokes that callback with true.
 * SendGifts opens one dialog per recipient, chaining each from the previous completion through a
 * queue keyed by Facebook id. SendGiftRequests and AcceptGifts open a single dialog for everyone.
 * Refresh merges newly fetched requests and gifts into the stored list, and RemoveGifts deletes
 * entries after they are handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FB = Facebook;
using Sweet.AdventureFramework.Backend.Models;
using Newtonsoft.Json.Linq;
using System.Text;
using Sweet.AdventureFramework.Backend;
using Assets.Account;

public class GiftingFacade : IGiftingFacade
{
    /// <summary>
    /// One slot shared by all flows; starting another flow before the first completes replaces the
    /// callback the first one would have called.
    /// </summary>
    private Action<bool> sendAcceptcallback;

    private List<FacebookFriend> currentFriendList = new List<FacebookFriend>();

    private int currentGiftType = -1;

    /// <summary>
    /// Keyed by the Facebook id of each gift's sender, so two gifts from the same sender keep only
    /// the last one and get a single dialog.
    /// </summary>
    private Dictionary<string, GiftInfo>  queuedFacebookRequests = new Dictionary<string,GiftInfo>();

    private string currentGiftMessage = string.Empty;

    public event EventHandler OnGiftsUpdated;

    public void SendGiftRequests(List<FacebookFriend> friends, string message, int type, Action<bool> callback)
    {
        this.sendAcceptcallback = callback;
        this.currentFriendList = friends;
        this.currentGiftType = type;

        Assets.Account.Account.Instance.Facebook.SendAppRequest(
            friends.Select(f => f.FacebookId).ToList(), message, this.OnAppRequestComplete);
    }

    public void SendGifts(List<GiftInfo> gifts, string message, Action<bool> callback)
    {
        this.sendAcceptcallback = callback;
        this.currentGiftMessage = message;

        foreach (var gift in gifts)
        {
            FacebookFriend f =
                Assets.Account.Account.Instance.Facebook.GetFriend(gift.From);

            this.queuedFacebookRequests[f.FacebookId] = gift;
        }

        // Only the first queued recipient gets a dialog now; OnFacebookSendGiftComplete opens the
        // next one. The gifts list must be non-empty, as First() throws on an empty queue.
        Assets.Account.Account.Instance.Facebook.SendAppRequest(new List<string>(){this.queuedFacebookRequests.First().Key}, 
            message, 
            this.OnFacebookSendGiftComplete);
    }

    public void AcceptGifts(List<GiftInfo> gifts, string message, Action<bool> callback)
    {
    	this.sendAcceptcallback = callback;
       
        foreach (var gift in gifts)
        {
            // Gifts are accepted with the backend here, before the dialog; senders not found among
            // Friends are still accepted but are neither queued nor sent a dialog.
            GiftManager.AcceptGift(gift.GiftId);
            FacebookFriend f =
                Assets.Account.Account.Instance.Facebook.GetFriend(gift.From);
            if (f != null)
            {
                this.queuedFacebookRequests[f.FacebookId] = gift;
            }
        }

        var ids = Assets.Account.Account.Instance.Facebook.GetFriendsFromUserIds(
            gifts.Select(g => g.From).ToList()).Select(f => f.FacebookId);

        Assets.Account.Account.Instance.Facebook.SendAppRequest(
            ids.ToList(), message, this.OnFacebookAcceptGiftComplete);
    }

    private void OnAppRequestComplete(FBResult result)
    {
        Debug.Log(result.Text);
        var parsedJson = JObject.Parse(result.Text);

        Debug.Log(parsedJson["cancelled"]);

        // A result without a "cancelled" key means the dialog went through, and only then does
        // each chosen friend get an in-game request of the stored type. The callback receives true
        // either way.
        if (parsedJson["cancelled"] == null)
        {
            Debug.Log("sending");
            foreach (var friend in this.currentFriendList)
            {
                Debug.Log("sending gift request");
                IngameRequestManager.SendRequest(friend.Userid, this.currentGiftType, 0);
            }
        }

        this.currentFriendList.Clear();
        this.sendAcceptcallback(true);
    }

    private void OnFacebookSendGiftComplete(FBResult result)
    {
        var parsedJson = JObject.Parse(result.Text);
        Debug.Log(result.Text);

        if (parsedJson["cancelled"] != null)
        {
            // On cancel, the entry dropped is the first in the queue, which is the one whose
            // dialog was just opened.
            var cancelled = this.queuedFacebookRequests.First();
            this.queuedFacebookRequests.Remove(cancelled.Key);

            RemoveGifts(new List<GiftInfo>() { cancelled.Value });
        }
        else
        {
            JArray array = (JArray)parsedJson["to"];
            // Only the first recipient is read, since each dialog in this chain targets a single
            // id.
            string key = (string)array[0];

            var gift = this.queuedFacebookRequests[key];
            this.queuedFacebookRequests.Remove(key);

            // The gift goes back to the user who sent the queued one, and the handled entry is
            // then removed from the stored pending list.
            GiftManager.SendGift(gift.From, gift.GiftType, gift.GiftValue);

            RemoveGifts(new List<GiftInfo>() { gift });
        }

        if (this.queuedFacebookRequests.Count > 0)
        {
            string giftTo;
            KeyValuePair<string, GiftInfo> firstGift = this.queuedFacebookRequests.First();
            giftTo = firstGift.Key;

            Assets.Account.Account.Instance.Facebook.SendAppRequest(
                new List<string>() { giftTo }, this.currentGiftMessage, this.OnFacebookSendGiftComplete);
        }
        else
        {
            this.sendAcceptcallback(true);
        }
    }

    private void OnFacebookAcceptGiftComplete(FBResult result)
    {
        var parsedJson = JObject.Parse(result.Text);
        Debug.Log(result.Text);
        
        if (parsedJson["cancelled"] == null)
        {
            JArray array = (JArray)parsedJson["to"];

            foreach (JToken token in array)
            {
                var gift = this.queuedFacebookRequests[(string)token];
                GiftManager.AcceptGift(gift.GiftId);
            }
        }

        // Every queued gift is removed from storage and the queue is cleared, whether or not the
        // dialog was cancelled.
        var gifts = this.queuedFacebookRequests.Values.ToList();

        RemoveGifts(gifts);
        this.queuedFacebookRequests.Clear();
        this.sendAcceptcallback(true);
    }

    public List<GiftInfo> GetGifts()
    {
        return LoadPendingGifts();
    }

    public int GetUnreadCount()
    {
        // Counts every stored gift whose sender is a friend, regardless of IsNew.
        var gifts = LoadPendingGifts();
        return gifts.Count;
    }
    
    public void Refresh()
    {
        // Skipped without network, authentication or a Facebook session, leaving the stored list
        // and the managers' pending collections untouched.
        if (Application.internetReachability == NetworkReachability.NotReachable
            || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated
            || !Assets.Account.Account.Instance.Facebook.IsConnected)
        {
            Debug.Log("NO INTERNET WHEN REFRESHING GIFTS");
            return;
        }

        var existingGifts = this.LoadPendingGifts();
        // Requests and gifts fetched by the two managers are combined into one candidate list.
        var newGifts = IngameRequestManager.PendingRequests.Values.ToList();
        newGifts.AddRange(GiftManager.PendingGifts.Values);

        var giftsToRemove = new List<GiftInfo>();

        foreach (var gift in existingGifts)
        {
            FacebookFriend f =
                Assets.Account.Account.Instance.Facebook.GetFriend(gift.From);

            if (f == null)
            {
                giftsToRemove.Add(gift);
            }
        }

        foreach (var giftToRemove in giftsToRemove)
        {
            existingGifts.Remove(giftToRemove);
        }

        foreach (var newGift in newGifts)
        {
            // A candidate is added only if no stored gift has the same RequestType, GiftType and
            // From. GiftId and GiftValue are not compared, so a second gift of type 2 from user 10
            // with a different id is dropped.
            if (!existingGifts.Any(
                g => g.RequestType == newGift.RequestType &&
                     g.GiftType == newGift.GiftType &&
                     g.From == newGift.From))
            {
                existingGifts.Add(newGift);
            }
        }

        this.SavePendingGifts(existingGifts);

        // The pending collections are emptied before the fetch calls, so whatever those calls
        // place there is merged by the next Refresh.
        IngameRequestManager.PendingRequests.Clear();
        GiftManager.PendingGifts.Clear();

        IngameRequestManager.GetPendingRequests();
        GiftManager.GetPendingGifts();

        // Listeners are told only after the merged list has been saved.
        if (this.OnGiftsUpdated != null)
        {
            Debug.Log("OnGiftsUpdeted Invoking");
            this.OnGiftsUpdated(this, new EventArgs());
        }
    }

    private List<GiftInfo> LoadPendingGifts()
    {
        // The stored format is entries joined by '|', each holding six ';' fields:
        // IsNew;From;GiftId;GiftType;GiftValue;RequestType as an int, for example
        // "True;42;7;1;5;0".
        string gifts = UserPrefs.GetString("PendingGifts", string.Empty);

        if (string.IsNullOrEmpty(gifts))
        {
            return new List<GiftInfo>();
        }

        List<GiftInfo> returnList = new List<GiftInfo>();

        string[] allGifts = gifts.Split(new char[] { '|' });

        foreach (string serializedGift in allGifts)
        {
            string[] serialized = serializedGift.Split(new char[] { ';' });

            GiftInfo gift = new GiftInfo();

            gift.IsNew = bool.Parse(serialized[0]);

            gift.From = long.Parse(serialized[1]);
            gift.GiftId = long.Parse(serialized[2]);
            gift.GiftType = int.Parse(serialized[3]);
            gift.GiftValue = int.Parse(serialized[4]);
            gift.RequestType = (RequestType)int.Parse(serialized[5]);

            FacebookFriend f =
                Assets.Account.Account.Instance.Facebook.GetFriend(gift.From);

            // Gifts from senders no longer in Friends are filtered out on read, so the next save
            // drops them for good.
            if (f != null)
            {
                returnList.Add(gift);
            }
        }

        return returnList;
    }


    private void SavePendingGifts(List<GiftInfo> gifts)
    {
        string stringToSave = string.Empty;

        foreach (GiftInfo gift in gifts)
        {
            // The separator goes in once the string holds an entry, and any entry is longer than
            // one character, so two gifts give "True;42;7;1;5;0|False;9;8;1;5;1". A bool formats
            // as "True" or "False", which bool.Parse reads back.
            stringToSave = stringToSave +
               (stringToSave.Length > 1
                   ? "|"
                   : string.Empty) + gift.IsNew +
               ";" + gift.From +
               ";" + gift.GiftId +
               ";" + gift.GiftType +
               ";" + gift.GiftValue +
               ";" + ((int)gift.RequestType);
        }

        UserPrefs.SetString("PendingGifts", stringToSave);
        UserPrefs.Save();
    }

    public void RemoveGifts(List<GiftInfo> giftInfos)
    {
        var gifts = this.LoadPendingGifts();

        foreach (var giftInfo in giftInfos)
        {
            // Removal uses the same three-field match as Refresh, so one handled gift removes
            // every stored gift with that sender, type and request type.
            gifts.RemoveAll(g => 
                g.RequestType == giftInfo.RequestType &&
                g.GiftType == giftInfo.GiftType &&
                g.From == giftInfo.From);
        }

        this.SavePendingGifts(gifts);
    }
}

/*
 * Popup that shows, in a friend selector, the senders of a list of received gifts. Set must get a
 * non-empty list: it creates the selector under FriendSelectorContainer and keeps the first gift's
 * type and value. It then maps each gift's From id to a friend and initializes the selector with
 * its filter hidden.
 */
using Candy.UI.Popups;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Account;
using System.Linq;
using Facebook.MiniJSON;

public class SendGiftsUI : UIBasePopupMenu
{
	public FriendSelectorUI FriendSelectorPrefab;
	public Transform FriendSelectorContainer;

	private FriendSelectorUI friendSelector;
	private int giftType;
	private int giftValue;
	private List<GiftInfo> giftInfos;

	public void Set(List<GiftInfo> giftInfos)
	{
		this.giftInfos = giftInfos;
		friendSelector = (FriendSelectorUI)Instantiate(FriendSelectorPrefab);
		friendSelector.transform.SetParent(FriendSelectorContainer);
		friendSelector.transform.localPosition = Vector3.zero;
		friendSelector.transform.localScale = Vector3.one;

		// Only the first entry's type and value are kept; an empty list throws here on the index.
		this.giftType = giftInfos[0].GiftType;
		this.giftValue = giftInfos[0].GiftValue;

		List<FacebookFriend> facebookFriends = Account.Instance.Facebook.GetFriendsFromUserIds(giftInfos.Select<GiftInfo, long>(g => g.From).ToList());

		friendSelector.Init(facebookFriends, false, false);
		friendSelector.HideFilter();
	}

	public void Send()
	{
	}
}

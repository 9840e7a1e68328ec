using System.Collections.Generic;
using UnityEngine;

// Popup to ask Facebook friends who play for a life (popups/AskFriendsForLifeCanvas, opened by OutOfLivesUI.AskFriends).
internal class AskFriendsForLifeUI : UIBasePopupMenu
{
	public FriendSelectorUI FriendSelectorPrefab;
	public Transform FriendSelectorContainer;

	private FriendSelectorUI friendSelector;
	private bool requestSent;

	public override void Awake()
	{
		friendSelector = (FriendSelectorUI)Instantiate(FriendSelectorPrefab);
		friendSelector.transform.SetParent(FriendSelectorContainer);
		friendSelector.transform.localPosition = Vector3.zero;
		friendSelector.transform.localScale = Vector3.one;
		friendSelector.Init(null, true, true);
		friendSelector.FilterPlayingFriends();
		friendSelector.HideFilter();
		base.Awake();
	}

	public void Ask()
	{
		List<FacebookFriend> friends = friendSelector.GetSelectedFriends();
		if (requestSent || friends.Count == 0)
		{
			return;
		}
		requestSent = true;
		Assets.Account.Account.Instance.Gifting.SendGiftRequests(friends, LocalizationManager.GetString("facebook_ask_life_message"), (int)GiftTypes.Lives, success => Close());
	}
}

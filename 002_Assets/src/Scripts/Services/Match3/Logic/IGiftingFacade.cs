/*
 * Gifting operations: requesting, sending, accepting and removing gifts through callbacks
 * reporting success, listing gifts, refreshing and counting unread gifts. OnGiftsUpdated signals
 * changes in the gifts.
 */
#pragma warning disable 285

using System;
using System.Collections.Generic;

public interface IGiftingFacade
{
	event EventHandler OnGiftsUpdated;

	void SendGiftRequests(List<FacebookFriend> friends, string message, int type, Action<bool> callback);
	void RemoveGifts(List<GiftInfo> giftIds);
	void SendGifts(List<GiftInfo> gifts, string message, Action<bool> callback);
	void AcceptGifts(List<GiftInfo> gifts, string message, Action<bool> callback);

	List<GiftInfo> GetGifts();
	void Refresh();
	int GetUnreadCount();
}

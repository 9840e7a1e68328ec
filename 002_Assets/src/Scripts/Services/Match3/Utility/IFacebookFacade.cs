/*
 * Facebook access: enabling and connecting, looking up friends by Facebook or user id, listing
 * Facebook ids on a level, and sending app requests.
 */
#pragma warning disable 285

using System.Collections.Generic;
using Facebook;

public interface IFacebookFacade
{
	void SetEnabled();
	bool IsEnabled { get; }
	bool IsConnected { get; }
	void Connect();
	List<FacebookFriend> Friends { get; }
	FacebookFriend GetFriend(string facebookId);
	FacebookFriend GetFriend(long userId);
	List<FacebookFriend> GetFriendsFromUserIds(List<long> userIds);
	List<string> GetFacebookIDsOnLevel(int levelNumber);
	bool FriendsLoaded { get; }
	void SendAppRequest(List<string> friends, string message, FacebookDelegate callback);
}

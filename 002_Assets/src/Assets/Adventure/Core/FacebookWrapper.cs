using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

// The game's Facebook layer over the Facebook SDK: sign-in at start and connect on demand, the friends who play and
// those to invite, the friends' places on the map and their level scores (from the game's server), app requests, feed posts.
public static class FacebookWrapper
{
	public class InvitableFriend
	{
		public string Id;
		public string Name;
		public string PictureUrl;
	}

	const string ReadPermissions = "public_profile,email,user_friends";
	const string PublishPermissions = ReadPermissions + ",publish_actions";

	public const int FacebookImageSize = 100;
	public const string FacebookImageURL = "https://graph.facebook.com/#fbid/picture?width=100&height=100";

	public static event Action OnFacebookLoginSuccess;
	public static event Action OnFacebookLoginCanceled;
	public static event Action OnFacebookLoginFailed;
	public static event Action OnFacebookConnectSuccess;
	public static event Action OnFacebookConnectFailed;
	public static event Action OnFacebookFriendsLoaded;

	// Friends who play: Facebook id -> name.
	public static Dictionary<string, string> Friends = new Dictionary<string, string>();
	// Playing friends (from the server) by the level they stand on.
	public static Dictionary<int, List<UserDetails>> FriendsOnLevelPositions = new Dictionary<int, List<UserDetails>>();
	public static bool IsFriendsLoaded;

	static List<InvitableFriend> invitableFriends = new List<InvitableFriend>();
	static bool invitableFriendsLoaded;
	static bool initialized;
	static bool initResultReported;

	public static bool IsFacebookConnected
	{
		get { return FB.IsLoggedIn; }
	}

	// Facebook friends who do not play yet (not among the friends the server knows).
	public static List<InvitableFriend> NonInstalledFriends
	{
		get
		{
			var playing = AdventureFrameworkGrandWizard.Instance == null ? new List<UserDetails>() : AdventureFrameworkGrandWizard.Instance.Friends;
			return invitableFriends.Where(f => !playing.Any(p => p.FacebookId == f.Id)).ToList();
		}
	}

	public static bool FoundNoInvitableFriends
	{
		get { return invitableFriendsLoaded && NonInstalledFriends.Count == 0; }
	}

	// Starts the SDK; the outcome is reported once: logged in (session kept, or signed in again when the player had
	// connected before), cancelled (never connected) or failed.
	public static void Init()
	{
		initResultReported = false;
		if (!initialized)
		{
			FB.Init(OnInitComplete);
			return;
		}
		OnInitComplete();
	}

	static void OnInitComplete()
	{
		initialized = true;
		if (FB.IsLoggedIn)
		{
			ReportInit(OnFacebookLoginSuccess);
		}
		else if (UserPrefs.GetInt("fbConnected", 0) == 1)
		{
			FB.Login(ReadPermissions, OnLogin);
		}
		else
		{
			ReportInit(OnFacebookLoginCanceled);
		}
	}

	static void OnLogin(FBResult result)
	{
		if (initResultReported)
		{
			return;
		}
		if (FB.IsLoggedIn)
		{
			ReportInit(OnFacebookLoginSuccess);
		}
		else
		{
			ReportInit(string.IsNullOrEmpty(result.Error) ? OnFacebookLoginCanceled : OnFacebookLoginFailed);
		}
	}

	// Callers that waited for the sign-in report it now, if it was not reported yet.
	public static void ForceInitComplete()
	{
		if (!initResultReported)
		{
			ReportInit(FB.IsLoggedIn ? OnFacebookLoginSuccess : OnFacebookLoginCanceled);
		}
	}

	static void ReportInit(Action handler)
	{
		initResultReported = true;
		Raise(handler);
	}

	public static void FacebookConnect()
	{
		Connect(PublishPermissions);
	}

	public static void FacebookConnectWithoutPublishPermission()
	{
		Connect(ReadPermissions);
	}

	static void Connect(string permissions)
	{
		if (!initialized)
		{
			initialized = true;
			FB.Init(() => FB.Login(permissions, OnConnect));
			return;
		}
		FB.Login(permissions, OnConnect);
	}

	static void OnConnect(FBResult result)
	{
		initResultReported = true;
		Raise(FB.IsLoggedIn ? OnFacebookConnectSuccess : OnFacebookConnectFailed);
	}

	// Signed in and known to the server: the player's own Facebook name becomes the user name.
	public static void RunFacebookLoggedIn(bool loadProfile)
	{
		if (loadProfile)
		{
			FB.API("me?fields=id,name", HttpMethod.GET, OnProfileLoaded);
		}
	}

	static void OnProfileLoaded(FBResult result)
	{
		var me = Parse(result);
		if (me != null && me.ContainsKey("name") && AdventureFrameworkGrandWizard.Instance != null)
		{
			AdventureFrameworkGrandWizard.Instance.SetUsername((string)me["name"]);
		}
	}

	public static void LoadFriends()
	{
		FB.API("me/friends?fields=id,name", HttpMethod.GET, OnFriendsLoaded);
	}

	static void OnFriendsLoaded(FBResult result)
	{
		List<object> data = Data(result);
		if (data == null)
		{
			return;
		}
		Friends.Clear();
		foreach (Dictionary<string, object> friend in data.OfType<Dictionary<string, object>>())
		{
			Friends[(string)friend["id"]] = (string)friend["name"];
		}
		IsFriendsLoaded = true;
		Raise(OnFacebookFriendsLoaded);
	}

	public static void LoadNonInstalledFriends()
	{
		FB.API("me/invitable_friends?fields=id,name,picture", HttpMethod.GET, OnInvitableFriendsLoaded);
	}

	static void OnInvitableFriendsLoaded(FBResult result)
	{
		List<object> data = Data(result);
		if (data == null)
		{
			return;
		}
		invitableFriends.Clear();
		foreach (Dictionary<string, object> friend in data.OfType<Dictionary<string, object>>())
		{
			string picture = null;
			object pictureJson;
			if (friend.TryGetValue("picture", out pictureJson))
			{
				var pictureData = ((Dictionary<string, object>)pictureJson)["data"] as Dictionary<string, object>;
				picture = pictureData != null ? pictureData["url"] as string : null;
			}
			invitableFriends.Add(new InvitableFriend { Id = (string)friend["id"], Name = (string)friend["name"], PictureUrl = picture });
		}
		invitableFriendsLoaded = true;
	}

	// A friend at level L (the last one finished) stands on level L + 1, as the player does (IUser.CurrentLevel).
	public static void FillFriendsOnLevelPositions()
	{
		FriendsOnLevelPositions.Clear();
		foreach (UserDetails friend in AdventureFrameworkGrandWizard.Instance.Friends)
		{
			int level = friend.CurrentLevel + 1;
			if (!FriendsOnLevelPositions.ContainsKey(level))
			{
				FriendsOnLevelPositions.Add(level, new List<UserDetails>());
			}
			FriendsOnLevelPositions[level].Add(friend);
		}
	}

	// The friends' scores on one level, saved by LevelService; the callback says whether they came.
	public static void LoadFriendsLevelStats(int levelNumber, Action<bool> callback)
	{
		Hashtable data = LevelStatsRequestData();
		if (data == null)
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}
		data.Add("Level", levelNumber);
		var request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + "level/GetFriendsLevelStats/", data) { maximumRetryCount = 2 };
		request.Send(r =>
		{
			int level;
			bool success = LevelService.FriendsLevelStatsLoaded(r, out level);
			if (callback != null)
			{
				callback(success);
			}
		}, 15000);
	}

	public static void LoadAllFriendsLevelStats()
	{
		Hashtable data = LevelStatsRequestData();
		if (data != null)
		{
			var request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + "level/GetAllFriendsLevelStats/", data) { maximumRetryCount = 2 };
			request.Send(LevelService.AllFriendsLevelStatsLoaded, 15000);
		}
	}

	static Hashtable LevelStatsRequestData()
	{
		AdventureFrameworkGrandWizard wizard = AdventureFrameworkGrandWizard.Instance;
		if (wizard == null || !wizard.IsAuthenticated)
		{
			return null;
		}
		var data = new Hashtable(3);
		data.Add("Token", wizard.AuthToken);
		data.Add("FriendsId", new ArrayList(Friends.Keys.ToList()));
		return data;
	}

	public static void SendAppRequest(string[] to, string message, FacebookDelegate callback)
	{
		FB.AppRequest(message, to, callback: callback);
	}

	// The requests are kept by the game's server; those left on Facebook are removed.
	public static void DeleteAllAppRequests()
	{
		FB.API("me/apprequests", HttpMethod.GET, result =>
		{
			List<object> data = Data(result);
			if (data != null)
			{
				foreach (Dictionary<string, object> request in data.OfType<Dictionary<string, object>>())
				{
					FB.API((string)request["id"], HttpMethod.DELETE);
				}
			}
		});
	}

	public static void PostLinkToFeed(string link, string linkName, string linkCaption, string linkDescription, string picture, FacebookDelegate callback)
	{
		FB.Feed(link: link, linkName: linkName, linkCaption: linkCaption, linkDescription: linkDescription, picture: picture, callback: callback);
	}

	static Dictionary<string, object> Parse(FBResult result)
	{
		if (result == null || !string.IsNullOrEmpty(result.Error))
		{
			return null;
		}
		return Json.Deserialize(result.Text) as Dictionary<string, object>;
	}

	static List<object> Data(FBResult result)
	{
		Dictionary<string, object> json = Parse(result);
		object data;
		return json != null && json.TryGetValue("data", out data) ? data as List<object> : null;
	}

	static void Raise(Action handler)
	{
		if (handler != null)
		{
			handler();
		}
	}
}

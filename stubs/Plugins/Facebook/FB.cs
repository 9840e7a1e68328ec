// Stand-in for the Facebook SDK (FB, FBResult, Facebook delegates): signs in a local player, answers Graph queries from friends.json, records app requests and feed posts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public enum HttpMethod { GET, POST, DELETE }
}

public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	public class AppRequestRecord
	{
		public string Message, Data, Title;
		public string[] To;
	}

	public class FeedRecord
	{
		public string ToId, Link, LinkName, LinkCaption, LinkDescription, Picture;
	}

	// Everything sent through the stand-in, for tests and the player to read.
	public static readonly List<AppRequestRecord> AppRequests = new List<AppRequestRecord>();
	public static readonly List<FeedRecord> Feeds = new List<FeedRecord>();

	const string SessionKey = "FBStandIn.LoggedIn";
	static JObject graph;

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; }
	public static string AccessToken { get; private set; }

	// friends.json: { "me": {id, name, ...}, "friends": [ {id, name, ...}, ... ] }
	static JObject Data
	{
		get
		{
			return graph ?? (graph = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Facebook", "friends.json"))));
		}
	}

	static string MyId { get { return (string)Data["me"]["id"]; } }

	static void Answer(FacebookDelegate callback, object text, string error = null)
	{
		string json = text == null ? null : JsonConvert.SerializeObject(text);
		if (callback != null)
			Engine.Post(() => callback(new FBResult(json, error)));
	}

	// Completes at once; a session left logged in by an earlier run is restored, as the SDK's token cache does.
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		IsInitialized = true;
		if (PlayerPrefs.GetInt(SessionKey, 0) == 1)
			SignIn();
		if (onInitComplete != null)
			onInitComplete();
	}

	static void SignIn()
	{
		IsLoggedIn = true;
		UserId = MyId;
		AccessToken = "local-token-" + MyId;
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		SignIn();
		PlayerPrefs.SetInt(SessionKey, 1);
		// Login always succeeds and reports every requested permission as granted, with no dialog;
		// the real SDK asks the user, who may decline or cancel.
		Answer(callback, new { is_logged_in = true, user_id = UserId, access_token = AccessToken, granted_permissions = (scope ?? "").Split(',') });
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		UserId = null;
		AccessToken = null;
		PlayerPrefs.SetInt(SessionKey, 0);
	}

	// Graph queries: "me", "me/friends" (also invitable_friends), "{id}/picture", anything else an empty list.
	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		if (!IsLoggedIn)
		{
			Answer(callback, null, "User is not logged in");
			return;
		}
		// A POST or DELETE gets a success answer and changes nothing, and formData is ignored; the
		// Graph API acts on the request.
		if (method != HttpMethod.GET)
		{
			Answer(callback, new { success = true });
			return;
		}
		string path = query.Split('?')[0].Trim('/');
		string last = path.Split('/').Last();
		bool withPicture = query.Contains("picture");
		if (last == "friends" || last == "invitable_friends")
			Answer(callback, new JObject { ["data"] = new JArray(Data["friends"].Select(f => Person((JObject)f, withPicture))) });
		else if (last == "picture")
			Answer(callback, new JObject { ["data"] = Picture() });
		else if (path == "me" || path == MyId)
			Answer(callback, Person((JObject)Data["me"], withPicture));
		else
		{
			JToken friend = Data["friends"].FirstOrDefault(f => (string)f["id"] == path);
			Answer(callback, friend != null ? Person((JObject)friend, withPicture) : new JObject { ["data"] = new JArray() });
		}
	}

	static JObject Person(JObject person, bool withPicture)
	{
		var copy = (JObject)person.DeepClone();
		if (withPicture)
			copy["picture"] = new JObject { ["data"] = Picture() };
		return copy;
	}

	static JObject Picture()
	{
		// Pictures are always a silhouette with an empty url, whereas the Graph API gives the
		// image's address.
		return new JObject { ["is_silhouette"] = true, ["url"] = "" };
	}

	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		to = to ?? new string[0];
		// The request is recorded and answered at once. The real SDK shows a dialog where the user
		// picks recipients or cancels; filters, excludeIds and maxRecipients are ignored here.
		AppRequests.Add(new AppRequestRecord { Message = message, To = to, Data = data, Title = title });
		Debug.Log("FB.AppRequest to " + string.Join(",", to) + ": " + message);
		Answer(callback, new { request = AppRequests.Count.ToString(), to = to });
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		Feeds.Add(new FeedRecord { ToId = toId, Link = link, LinkName = linkName, LinkCaption = linkCaption, LinkDescription = linkDescription, Picture = picture });
		Debug.Log("FB.Feed: " + linkName + " " + link);
		Answer(callback, new { id = MyId + "_" + Feeds.Count });
	}
}

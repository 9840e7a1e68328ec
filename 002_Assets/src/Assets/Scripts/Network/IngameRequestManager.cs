/*
 * Exchanges in-game gift requests with the game server. GetPendingRequests posts the auth token
 * and the Facebook friend ids. Its callback, requestsLoaded, turns the returned gifts into
 * GiftInfo entries in the shared PendingRequests map and sets IsLoaded. SendRequest posts one gift
 * to a recipient. SetDebugPending fills the map with random entries from the player's friends when
 * it is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using System;


public class IngameRequestManager
{
	private static string baseUrl = "Social/";
	/// <summary>
	/// Keyed by GiftId; entries are added in this class and never removed.
	/// </summary>
	public static Dictionary<long, GiftInfo> PendingRequests = new Dictionary<long, GiftInfo>();

	/// <summary>
	/// Set only after a response containing a Gifts field has been processed.
	/// </summary>
	public static bool IsLoaded = false;

	public static void GetPendingRequests()
	{
		Hashtable headers = new Hashtable(2);
		ArrayList Friends = new ArrayList();
		foreach (KeyValuePair<string, string> friend in FacebookWrapper.Friends)
			Friends.Add(friend.Key);

		headers.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
		headers.Add("Friends", Friends);
		HTTP.Request request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + baseUrl + "GetPendingRequests/", headers);
		request.maximumRetryCount = 2;
		// Send returns before the response arrives; requestsLoaded runs later, with two retries
		// allowed.
		request.Send(requestsLoaded, 15000);

        // Runs straight after sending, without waiting for the server response.
        if (FB.IsLoggedIn){ 
            FacebookWrapper.DeleteAllAppRequests();
        }
	}

	private static void requestsLoaded(HTTP.Request request)
	{
		Debug.Log("RequestsLoaded");
		// A missing response, or one without Gifts, returns early and leaves IsLoaded unchanged.
		if (request.response == null)
			return;

		Debug.Log("RequestsLoaded response not null");
		JSONObject obj = new JSONObject(request.response.Text);

		if (obj["Gifts"] == null)
			return;

		Debug.Log("RequestsLoaded JsonGifts not null");

		foreach (JSONObject json in obj["Gifts"].list)
		{
			GiftInfo g = new GiftInfo();
			g.RequestType = RequestType.Request;
			g.GiftId = (long)json["GiftId"].n;
			g.From = (long)json["From"].n;
			g.GiftType = (int)json["GiftType"].n;
            // The value comes from the gift type, not from the response; other types keep
            // GiftValue's default.
            switch ((GiftTypes) g.GiftType){
            case GiftTypes.ExtraMoves:
                g.GiftValue = 1;
                break;
            case GiftTypes.FlowerDust:
                g.GiftValue = 250;
                break;

            case GiftTypes.Lives:
                g.GiftValue = 1;
                break;
            }
			// A clashing id is bumped until it is free, so the stored GiftId and key can differ
			// from the server's. With ids 7 and 8 present, a new gift 7 is stored as 9.
			while (PendingRequests.ContainsKey(g.GiftId))
				g.GiftId++;
			PendingRequests.Add(g.GiftId, g);
		}

		IsLoaded = true;
	}

	public static void SetDebugPending()
	{
		if (PendingRequests.Count > 0)
			return;
		// Adds up to 20 entries. Iterations are skipped when there are no friends, which leaves
		// the map empty.
		for (int i = 0; i < 20; i++)
		{
			if (AdventureFrameworkGrandWizard.Instance.Friends.Count < 1)
				continue;
			UserDetails friend = AdventureFrameworkGrandWizard.Instance.Friends[UnityEngine.Random.Range(0, AdventureFrameworkGrandWizard.Instance.Friends.Count)];

			GiftInfo g = new GiftInfo();
			if (UnityEngine.Random.value > 0.5)
				g.GiftType = (int)GiftTypes.Lives;
			else
				g.GiftType = (int)GiftTypes.ExtraMoves;

			// The id starts at the gift type's numeric value and is bumped past ids already taken.
			g.GiftId = g.GiftType;
			
			while (PendingRequests.ContainsKey(g.GiftId))
				g.GiftId++;

			g.From = friend.UserId;
			g.GiftValue = 1;

			PendingRequests.Add(g.GiftId, g);
		}
			
	}

	public static void SendRequest(long recipient, int giftType, int val)
	{
		Hashtable requestData = new Hashtable(4);
		requestData.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
		requestData.Add("Recipient", recipient);
		requestData.Add("GiftType", giftType);
		requestData.Add("GiftValue", val);
		HTTP.Request request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + baseUrl + "SendRequest/", requestData);
		request.maximumRetryCount = 2;
		request.Send(requestSent, 15000);
	}

	/// <summary>
	/// The response content is not read; after the null check nothing else happens.
	/// </summary>
	private static void requestSent(HTTP.Request request)
	{
		if (request.response == null)
			return;
	}
}

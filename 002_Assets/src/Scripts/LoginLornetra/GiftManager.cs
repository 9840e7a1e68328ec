/*
 * Keeps a static, client-side list of pending social gifts and talks to the backend's gift
 * endpoints. GetPendingGifts fetches gifts into PendingGifts and raises NewGifts only for ids not
 * already held, while GiveGiftFromSquirrly adds a local gift whose reuse is limited by a 12-hour
 * cooldown kept in UserPrefs. AcceptGift removes a gift locally as soon as its request is sent,
 * and the reward is applied later from the server's reply. SendGift and AssignTemplateGift post
 * requests and ignore their replies.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One gift entry, keyed in PendingGifts by GiftId; GiftType holds a GiftTypes value as an int.
/// </summary>
public class GiftInfo
{
	public long From;
	public long GiftId;
	public int GiftType;
	public int GiftValue;
	public bool IsNew = true;
    /// <summary>
    /// Set to RequestType.Gift for gifts loaded from the server; gifts created locally keep the
    /// enum's default.
    /// </summary>
    public RequestType RequestType;
}

public class GiftManager
{
	const string BaseUrl = "Social/";
	public static bool IsLoaded;

	public static Dictionary<long, GiftInfo> PendingGifts = new Dictionary<long, GiftInfo>();

	//events stuffs
	public delegate void NewGiftsEventHandler(IEnumerable<GiftInfo> newGifts);
	public static event NewGiftsEventHandler NewGifts;
	private static void OnNewGifts(IEnumerable<GiftInfo> newgifts)
	{
		// Copying the delegate first means a handler removed between the null check and the call
		// cannot cause a null invocation.
		var newGiftsEventHandler = NewGifts;
		if (newGiftsEventHandler != null)
		{
			newGiftsEventHandler(newgifts);
		}
	}




	public static DateTime NextPossibleGiftTime
	{
		get
		{
			string date = UserPrefs.GetString("NextSquirrlyGiftTime", string.Empty);
			// With no stored time the result is today at midnight, which is already past, so the
			// first gift is allowed at once.
			return date == string.Empty ? DateTime.Today : DateTime.Parse(date);
		}
	}
	public static TimeSpan TimeUntilNextGiftTime { get { return NextPossibleGiftTime - DateTime.Now; } }
	/// <summary>
	/// Returns without doing anything while the cooldown is running. Otherwise it adds a gift from
	/// sender -1 worth 1 and pushes the next allowed time 12 hours ahead.
	/// </summary>
	public static void GiveGiftFromSquirrly(GiftTypes t)
	{
		if (!AskAFriendCooldown())
			return;
		GiftInfo giftInfo = new GiftInfo();
		giftInfo.GiftId = -1;
		// Takes the first free id counting down from -1; with -1 and -2 taken, the new gift gets
		// -3.
		while (PendingGifts.ContainsKey(giftInfo.GiftId))
			giftInfo.GiftId--;
		giftInfo.From = -1;
		giftInfo.GiftType = (int)t;
		giftInfo.GiftValue = 1;
		PendingGifts.Add(giftInfo.GiftId, giftInfo);
		UserPrefs.SetString("NextSquirrlyGiftTime", DateTime.Now.AddHours(12).ToString());
	}
	public static bool AskAFriendCooldown()
	{
		return DateTime.Now >= NextPossibleGiftTime;
	}

	public static string GetGiftIcon(GiftTypes t)
	{
		switch (t)
		{
			case GiftTypes.FlowerDust:
				return "Vial128x128";
			case GiftTypes.Lives:
				return "Lives_ONE";
			case GiftTypes.ExtraMoves:
				return "3 moves";
			case GiftTypes.Body:
				return "GiftDressIcon";
			case GiftTypes.Head:
				return "GiftDressIcon";
            default:
                return string.Empty;
        }
	}

	#region Pending Gifts
	public static void GetPendingGifts()
	{
		var request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + BaseUrl + "GetPendingGifts/", AdventureFrameworkGrandWizard.Instance.TokenJSON) { maximumRetryCount = 2 };
		request.Send(giftsLoaded, 15000);
	}
	private static void giftsLoaded(HTTP.Request request)
	{
		// The loading progress moves forward before any checks, so a failed or empty reply still
		// counts toward backend loading.
		AdventureFrameworkGrandWizard.Instance.backendLoadingPercent += 8.3f;
		if (request.response == null)
			return;
		var json = new JSONObject(request.response.Text);
		if (json["Gifts"] == null)
			return;
		var newGifts = new List<GiftInfo>();
		foreach (JSONObject x in json["Gifts"].list)
		{
			GiftInfo gift = new GiftInfo();
            gift.RequestType = RequestType.Gift;
			gift.GiftId = (long)x["GiftId"].n;
			gift.From = (long)x["From"].n;
			gift.GiftType = (int)x["GiftType"].n;
			gift.GiftValue = (int)x["GiftValue"].n;
			// Gifts that are already held are skipped, so the event only carries gifts not seen
			// before and repeated polling does not duplicate entries.
			if (!PendingGifts.ContainsKey(gift.GiftId))
			{
				PendingGifts.Add(gift.GiftId, gift);
				newGifts.Add(gift);
			}
		}
		if (newGifts.Any())
			OnNewGifts(newGifts);
		// IsLoaded is set only when the reply parsed and contained a Gifts list.
		IsLoaded = true;
	}
	public static void SendGift(long recipient, int giftType, int giftValue)
	{
		Hashtable formData = new Hashtable(4);
		formData.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
		formData.Add("Recipient", recipient);
		formData.Add("GiftType", giftType);
		formData.Add("GiftValue", giftValue);
		var request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + BaseUrl + "SendGift/", formData) { maximumRetryCount = 2 };
		request.Send(giftSent, 15000);
		// The sent counter and achievements update as soon as the request is sent, without waiting
		// for a reply.
		UserPrefs.SetInt("GiftsSent", UserPrefs.GetInt("GiftsSent", 0) + 1);
		AchievementManager.UnlockGiftsSentAchivements(false);
	}
	public static void AssignTemplateGift(long recipient, long giftId)
	{
		Hashtable formData = new Hashtable(3);
		formData.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
		formData.Add("Recipient", recipient);
		formData.Add("GiftId", giftId);
		var request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + BaseUrl + "AssignTemplateGift/", formData) { maximumRetryCount = 2 };
		request.Send(giftSent, 15000);
	}
	private static void giftSent(HTTP.Request request)
	{
		if (request.response == null)
			return;
	}

	public static void AcceptGift(long giftId)
	{
		if (!PendingGifts.ContainsKey(giftId))
		{
			return;
		}
		Hashtable formData = new Hashtable(2);
		formData.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
		formData.Add("GiftId", giftId);
		var request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + BaseUrl + "AcceptGift/", formData) { maximumRetryCount = 2 };
		request.Send(giftAccepted, 15000);
		// The gift leaves PendingGifts right after the request is sent, even if the request later
		// fails.
		PendingGifts.Remove(giftId);
	}
	private static void giftAccepted(HTTP.Request request)
	{
		if (request.response == null)
		{
			return;
		}
		Debug.Log("gift accepted " + request.response.Text);

		var json = new JSONObject(request.response.Text);
		var giftType = (GiftTypes)(int)json["GiftType"].n;
		var giftValue = (int)json["GiftValue"].n;

		switch (giftType)
		{
		case GiftTypes.FlowerDust:
			break;
		// Lives is the only type acted on here: it adds one life and refreshes user info, and the
		// other types do nothing in this handler.
		case GiftTypes.Lives:
			{
				LifeManager.Instance.AddLife(1, false);
				AdventureFrameworkGrandWizard.Instance.RefreshUserInfo(true);
				break;
			}
		case GiftTypes.ExtraMoves:
			break;
		case GiftTypes.Body:
			break;
		case GiftTypes.Head:
			break;
		}
	}
	#endregion
}

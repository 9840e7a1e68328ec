using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The boosts the player owns, by boost id (crafting ingredients are kept as boosts too): counts in UserPrefs,
// each change queued for the server through LateUploadManager, counts refreshed from the server's user info.
public static class BoostManager
{
	public static event Action<bool> BoostUpdated;

	public static int BoostCount(int boost)
	{
		return UserPrefs.GetInt("Boost" + boost, 0);
	}

	public static void SetBoost(int boost, int amount)
	{
		UserPrefs.SetInt("Boost" + boost, Mathf.Max(0, amount));
		UserPrefs.Save();
		Updated(true);
	}

	public static void AddBoost(int amount, int boost)
	{
		LateUploadManager.LogEvent(LateUploadEventType.WIN_BOOST, boost.ToString(), amount.ToString());
		SetBoost(boost, BoostCount(boost) + amount);
	}

	public static void ConsumeBoost(int boost)
	{
		LateUploadManager.LogEvent(LateUploadEventType.USE_BOOST, boost.ToString());
		SetBoost(boost, BoostCount(boost) - 1);
	}

	public static void Refresh()
	{
		AdventureFrameworkGrandWizard wizard = AdventureFrameworkGrandWizard.Instance;
		if (wizard == null || !wizard.IsAuthenticated || Application.internetReachability == NetworkReachability.NotReachable)
		{
			Updated(true);
			return;
		}
		var request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + "User/GetUserInfo/", wizard.TokenJSON) { maximumRetryCount = 2 };
		request.Send(OnRefreshed, 15000);
	}

	static void OnRefreshed(HTTP.Request request)
	{
		if (request.response == null || request.response.status != 200)
		{
			Updated(false);
			return;
		}
		JSONObject boosts = new JSONObject(request.response.Text)["Boosts"];
		if (boosts == null)
		{
			Updated(false);
			return;
		}
		FillFromJSON(boosts);
	}

	// The server's counts ([{BoostId, Amount}]) plus the changes not uploaded yet.
	public static void FillFromJSON(JSONObject boosts)
	{
		var counts = new Dictionary<int, int>();
		foreach (JSONObject boost in boosts.list)
		{
			counts[(int)boost["BoostId"].n] = (int)boost["Amount"].n;
		}
		LateUploadManager.SyncCachedBoosts(counts);
		foreach (var count in counts)
		{
			UserPrefs.SetInt("Boost" + count.Key, Mathf.Max(0, count.Value));
		}
		UserPrefs.Save();
		Updated(true);
	}

	static void Updated(bool success)
	{
		if (BoostUpdated != null)
		{
			BoostUpdated(success);
		}
	}
}

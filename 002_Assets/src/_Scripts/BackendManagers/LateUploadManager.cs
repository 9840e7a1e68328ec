/*
 * Caches progress made offline in PlayerPrefs and uploads it to the backend's "lateupload/"
 * endpoints later. LogEvent records each event: coins spent add up in "cachedCoins", unlocked
 * heads and bodies go into the in-memory lists and "cachedAvatar", and boost changes go into
 * cachedBoosts and "cachedBoosts". SyncStats turns spent coins into transactions, each with its
 * own GUID, reloads boosts from storage and posts them. Each reply then removes the confirmed
 * amount from the cache. Both caches use the text format "key=value|key=value" with no trailing
 * separator.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
public class LateUploadManager
{
	static string baseUrl = "lateupload/";
	public static List<int> Head = new List<int>();
	public static List<int> Body = new List<int>();
	public static List<int> Extra = new List<int>();

	/// <summary>
	/// Maps boost id to the net change not yet confirmed by the server; it mirrors the
	/// "cachedBoosts" pref.
	/// </summary>
	static Dictionary<int, int> cachedBoosts = new Dictionary<int, int>();
	/// <summary>
	/// Maps boost id to the amount in the latest request sent for that boost, so its reply can
	/// subtract exactly that amount.
	/// </summary>
	static Dictionary<int, int> sentBoosts = new Dictionary<int, int>();
	/// <summary>
	/// data holds an integer for every event type shown, and val is parsed only for WIN_BOOST. A
	/// value that cannot be parsed makes int.Parse throw before the final Save.
	/// </summary>
	public static void LogEvent(LateUploadEventType t, string data, string val = "")
	{
		Debug.Log("late upload " + t + " : " + data);
		switch(t)
		{
			case LateUploadEventType.USE_COINS:
				PlayerPrefs.SetInt("cachedCoins", PlayerPrefs.GetInt("cachedCoins", 0) + int.Parse(data));
				break;
			case LateUploadEventType.UNLOCK_BODY:
				addItem(Body, int.Parse(data));
				saveAvatars();
				break;
			case LateUploadEventType.UNLOCK_HEAD:
				addItem(Head, int.Parse(data));
				saveAvatars();
				break;
			case LateUploadEventType.WIN_BOOST:
				changeBoost(int.Parse(data), int.Parse(val));
				break;
			case LateUploadEventType.USE_BOOST:
				changeBoost(int.Parse(data), -1);
				break;
		}
		PlayerPrefs.Save();
	}


	public static void SyncStats()
	{
		// Coin transactions are sent only when new coins have been cached, so unconfirmed older
		// transactions are retried only alongside a new one.
		if(PlayerPrefs.GetInt("cachedCoins", 0) != 0)
		{
			ConsumeCoins();
		}
		fillBoosts();
		uploadBoosts();

		Debug.Log("stats synced OK");
	}

	public static void SyncBoosts()
	{
		// Unlike SyncStats, this does not reload from PlayerPrefs; it uploads whatever is already
		// in memory.
		if(Application.internetReachability != NetworkReachability.NotReachable)
			uploadBoosts();

	}

	static void saveAvatars()
	{
		// Loads the stored entries into the lists first, so items saved earlier are kept when the
		// pref is rewritten; addItem keeps each id once.
		loadAvatars();
		string avatarData = string.Empty;
		foreach (var a in Head)
		{
			avatarData += "h=" + a + "|";
		}
		foreach (var a in Body)
		{
			avatarData += "b=" + a + "|";
		}
		foreach (var a in Extra)
		{
			avatarData += "e=" + a + "|";
		}
		if(avatarData.Length > 0)
			avatarData = avatarData.Substring(0, avatarData.Length - 1);

		PlayerPrefs.SetString("cachedAvatar", avatarData);
	}

	public static void loadAvatars()
	{
		var str = PlayerPrefs.GetString("cachedAvatar");
		var containers = str.Split("|".ToCharArray());
		// Split always returns at least one element, so this check never returns; an empty pref
		// gives a single "" entry that matches no prefix.
		if(containers.Length <= 0)
			return;

		foreach (var a in containers)
		{
			var data = a.Split("=".ToCharArray());
			if(data[0] == "h")
				addItem(Head, int.Parse(data[1]));
			else if(data[0] == "b")
				addItem(Body, int.Parse(data[1]));
			else if (data[0] == "e")
				addItem(Extra, int.Parse(data[1]));
		}
	}

	static void addItem(List<int> addTo, int data)
	{
		if(addTo.Contains(data))
			return;
		addTo.Add(data);
	}

	public static void SyncCachedBoosts(Dictionary<int, int> boosts)
	{
		foreach (var a in cachedBoosts)
		{
			if(boosts.ContainsKey(a.Key))
			{
				boosts[a.Key] += a.Value;
			}
			else
			{
				boosts.Add(a.Key, a.Value);
			}
		}
	}

	static void fillBoosts()
	{
		// Cleared first so the cache matches the stored string exactly. An empty string yields one
		// entry with fewer than two parts, and that entry is skipped.
		cachedBoosts.Clear();
		string boosts = PlayerPrefs.GetString("cachedBoosts");
		var containers = boosts.Split("|".ToCharArray());
		if(containers.Length <= 0)
			return;
		foreach (var a in containers)
		{
			var data = a.Split("=".ToCharArray());
			if(data.Length < 2)
				continue;
			int boostId = int.Parse(data[0]);
			int val = int.Parse(data[1]);
			cachedBoosts.Add(boostId, val);
		}
	}

	static void saveBoosts()
	{
		string boostdata = string.Empty;
		foreach (var a in cachedBoosts.Keys)
		{
			if(cachedBoosts.ContainsKey(a))
			{
				boostdata += a + "=" + cachedBoosts[a] + "|";
			}
		}
		if(boostdata.Length > 0)
			boostdata = boostdata.Substring(0, boostdata.Length - 1);
		PlayerPrefs.SetString("cachedBoosts", boostdata);
	}

	static void changeBoost(int boostId, int val)
	{
		// Loads from storage only when the cache is empty, so the first change after a restart
		// builds on the saved values rather than replacing them.
		if(cachedBoosts.Count <= 0)
			fillBoosts();
		int previousVal = 0;
		// If the boost is missing, previousVal stays 0. For example, a WIN_BOOST of 3 on a new id
		// stores 3, and a USE_BOOST after it stores 2.
		if(!cachedBoosts.TryGetValue(boostId, out previousVal))
		{
			cachedBoosts.Add(boostId, 0);
		}
		cachedBoosts[boostId] = previousVal + val;
		saveBoosts();
	}


	static void uploadAvatars()
	{
		foreach (var a in Body)
		{
			syncBody(a);
		}
		foreach (var a in Head)
		{
			syncHead(a);
		}
		Body.Clear();
		Head.Clear();
		PlayerPrefs.SetString("cachedAvatar", string.Empty);
	}

	public static void syncBody(int body)
	{
		Hashtable formData = new Hashtable(2);
		formData.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
		formData.Add("Body", body);
		var request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + baseUrl + "UnlockBody/", formData) { maximumRetryCount = 2 };
		request.Send(syncBodyResponse, 15000);
	}
	public static void syncHead(int head)
	{
		Hashtable formData = new Hashtable(2);
		formData.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
		formData.Add("Head", head);
		var request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + baseUrl + "UnlockHead/", formData) { maximumRetryCount = 2 };
		request.Send(syncHeadResponse, 15000);
	}
	public static void syncTexture(int texture)
	{
		Hashtable formData = new Hashtable(2);
		formData.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
		formData.Add("Texture", texture);
		var request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + baseUrl + "UpdateTexture/", formData) { maximumRetryCount = 2 };
		request.Send(syncTextureResponse, 15000);
	}


	static void syncBodyResponse(HTTP.Request request)
	{
		if (request.response == null)
		{
            return;
		}
		Debug.Log("synced body " + request.response.Text);
		var resp = new JSONObject(request.response.Text);
		UserPrefs.SetInt("HaveGottenSeed", (int)resp["AvatarId"].n);
		UserPrefs.Save();
	}
	static void syncHeadResponse(HTTP.Request request)
	{
		if (request.response == null)
		{
			return;
		}
		Debug.Log("synced head " + request.response.Text);
		var resp = new JSONObject(request.response.Text);
		UserPrefs.SetInt("HasInvitedFriends", (int)resp["AvatarId"].n);
		UserPrefs.Save();
	}
	static void syncTextureResponse(HTTP.Request request)
	{
		if (request.response == null)
		{
			return;
		}
		Debug.Log("synced Texture " + request.response.Text);
		var resp = new JSONObject(request.response.Text);
		UserPrefs.SetInt("NewFriends", (int)resp["AvatarId"].n);
		UserPrefs.Save();
	}

	static void uploadBoosts()
	{
		foreach (var ID in cachedBoosts.Keys)
		{
			if(cachedBoosts.ContainsKey(ID))
				syncBoost(ID, cachedBoosts[ID]);
		}
	}

	static void syncBoost(int boostId, int amount)
	{
		Hashtable formData = new Hashtable(2);
		formData.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
		formData.Add("BoostId", boostId);
		formData.Add("Amount", amount);
		// Overwrites any earlier amount sent for this boost, so a reply is matched against the
		// latest send only.
		sentBoosts[boostId] = amount;
		var request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + baseUrl + "UpdateBoosts/", formData) { maximumRetryCount = 2 };
		request.Send(syncBoostResponse, 15000);
	}

	static void syncBoostResponse(HTTP.Request request)
	{
		if (request.response == null)
		{
			return;
		}
		var resp = new JSONObject(request.response.Text);
		// The server's amount is applied to BoostManager first. Only then is the cached delta
		// reduced by what was sent.
		BoostManager.SetBoost((int)resp["BoostId"].n, (int)resp["Amount"].n);
		int boostId = (int)resp["BoostId"].n;
		int sent;
		if(cachedBoosts.ContainsKey(boostId) && sentBoosts.TryGetValue(boostId, out sent))
		{
			sentBoosts.Remove(boostId);
			// Changes made while the request was in flight are kept. With 5 cached and 5 sent, a
			// later +2 makes the cache 7, and this reply leaves 2. The entry is dropped only when
			// it reaches exactly 0.
			cachedBoosts[boostId] -= sent;
			if(cachedBoosts[boostId] == 0)
				cachedBoosts.Remove(boostId);
		}
		saveBoosts();
	}

	static void ConsumeCoins()
	{
		// Each batch of cached coins becomes one "amount=guid|" record. The GUID lets the reply
		// identify which record to remove, and cachedCoins is reset before any request is sent.
		string newTransaction = PlayerPrefs.GetInt("cachedCoins", 0) + "=" + Guid.NewGuid().ToString() + "|";
		PlayerPrefs.SetString("coinTransactions", PlayerPrefs.GetString("coinTransactions", string.Empty) + newTransaction);
		PlayerPrefs.SetInt("cachedCoins", 0);
		PlayerPrefs.Save();

		var transactionData = PlayerPrefs.GetString("coinTransactions");
		// Every stored record is sent, including ones from earlier calls that were never
		// confirmed.
		var transactions = transactionData.Split("|".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
		foreach (var t in transactions)
		{
			executeTransaction(t);
		}
	}

	static void executeTransaction(string transaction)
	{
		var transactionSplitter = transaction.Split("=".ToCharArray());
		// Malformed records, those with no "=" or with a non-integer amount, are removed from the
		// stored list and never sent.
		if(transactionSplitter.Length < 2)
		{
			PlayerPrefs.SetString("coinTransactions", PlayerPrefs.GetString("coinTransactions", string.Empty).Replace(transaction + "|", string.Empty));
			return;
		}
		int amount = 0;
		if(!int.TryParse(transactionSplitter[0], out amount))
		{
			PlayerPrefs.SetString("coinTransactions", PlayerPrefs.GetString("coinTransactions", string.Empty).Replace(transaction + "|", string.Empty));
			return;
		}
		Hashtable formData = new Hashtable(2);
		formData.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
		formData.Add("Amount", amount);
		formData.Add("TransactionId", transactionSplitter[1]);
		var request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + baseUrl + "ConsumeCoins/", formData) { maximumRetryCount = 2 };
		request.Send(consumeCoinsResponse, 15000);
	}
	static void consumeCoinsResponse(HTTP.Request request)
	{
		if (request.response == null)
		{
			return;
		}
		Debug.Log("consumed coins " + request.response.Text);
		var resp = new JSONObject(request.response.Text);

		var transactionId = resp["TransactionId"].str;
		var allTransactions = PlayerPrefs.GetString("coinTransactions");
		var transactions = allTransactions.Split("|".ToCharArray());
		foreach (var t in transactions)
		{
			// Matches the record by its GUID suffix and removes only the first match, along with
			// its trailing separator.
			if(t.EndsWith(transactionId))
			{
				PlayerPrefs.SetString("coinTransactions", 
					PlayerPrefs.GetString("coinTransactions", string.Empty).Replace(t + "|", string.Empty));
				break;
			}
		}
		// The local coin total is overwritten by the Amount the server returned rather than being
		// adjusted on the client.
		AdventureFrameworkGrandWizard.Instance.user.Coins = (int)resp["Amount"].n;
		PlayerPrefs.SetInt("Coins", AdventureFrameworkGrandWizard.Instance.user.Coins);
		PlayerPrefs.SetInt("cachedCoins", 0);
	}
}

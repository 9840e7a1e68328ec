/*
 * Carries one player's account fields between the server and UserPrefs. FillFromJSON copies the
 * server's user JSON field by field, keeping the current value of any key that is missing or of
 * another type, then saves. FillFromUserPrefs restores a subset when offline, and SaveUserPrefs
 * writes that same subset. Only the ids, name, AB variant, level, world, coins and secondary
 * currency reach UserPrefs here; avatar, daily bonus and push token stay in memory.
 */
using System;
using UnityEngine;

// A player's account as the server knows it (the local player or a friend): filled from the server's user JSON
// or from UserPrefs when offline, and saved back to UserPrefs.
[Serializable]
public class UserDetails
{
	public long UserId;
	public string Name;
	public string FacebookId;
	public string UserImage;
	public string ABVariant;
	public string AndroidPushToken;
	public int CurrentLevel;
	public int MaxWorldUnlocked = 1;
	public int Coins;
	public int SecondaryCurrency;
	public int DailyBonus;
	public int AvatarHead;
	public int AvatarBody;
	public int AvatarTexture;
	public int AvatarExtra;

	// The answer of User/GetUserInfo (and of level/UpdateLevelScore, which returns the same).
	public void FillFromJSON(JSONObject json)
	{
		if (json == null)
		{
			return;
		}
		UserId = (long)Number(json, "UserId", UserId);
		// A player the server knows by no name keeps the one Facebook gave.
		string name = Text(json, "Name", string.Empty);
		Name = name.Length > 0 ? name : Name;
		FacebookId = Text(json, "FacebookId", FacebookId);
		ABVariant = Text(json, "ABVariant", ABVariant);
		AndroidPushToken = Text(json, "AndroidPushToken", AndroidPushToken);
		// The server's LevelNumber and FlowerDust keys fill CurrentLevel and SecondaryCurrency.
		CurrentLevel = (int)Number(json, "LevelNumber", CurrentLevel);
		MaxWorldUnlocked = (int)Number(json, "MaxWorldUnlocked", MaxWorldUnlocked);
		SecondaryCurrency = (int)Number(json, "FlowerDust", SecondaryCurrency);
		DailyBonus = (int)Number(json, "DailyBonus", DailyBonus);
		AvatarHead = (int)Number(json, "AvatarHead", AvatarHead);
		AvatarBody = (int)Number(json, "AvatarBody", AvatarBody);
		AvatarTexture = (int)Number(json, "AvatarTexture", AvatarTexture);
		AvatarExtra = (int)Number(json, "AvatarExtra", AvatarExtra);
		// For instance, 500 coins on the server with 40 stored under cachedCoins leaves 460 here.
		if (json["Coins"] != null)
		{
			// coins spent offline are not on the server yet (LateUploadManager uploads them)
			Coins = (int)json["Coins"].n - PlayerPrefs.GetInt("cachedCoins", 0);
		}
		if (json["NewFriends"] != null)
		{
			UserPrefs.SetInt("NewFriends", (int)json["NewFriends"].n);
		}
		if (json["PlayingFriends"] != null)
		{
			UserPrefs.SetInt("PlayingFriends", (int)json["PlayingFriends"].n);
		}
		if (json["Boosts"] != null)
		{
			BoostManager.FillFromJSON(json["Boosts"]);
		}
		// Runs even when the answer carried no known field, rewriting the kept values to
		// UserPrefs.
		SaveUserPrefs();
	}

	public void FillFromUserPrefs()
	{
		// A missing key parses "0", and an unparsable stored id leaves UserId at 0.
		long.TryParse(UserPrefs.GetString("UserId", "0"), out UserId);
		Name = UserPrefs.GetString("Name", Name);
		FacebookId = UserPrefs.GetString("FacebookId", FacebookId);
		ABVariant = UserPrefs.GetString("ABVariant", ABVariant);
		// Numbers fall back to fixed defaults, while strings fall back to the value already held.
		CurrentLevel = UserPrefs.GetInt("CurrentLevel", 0);
		MaxWorldUnlocked = UserPrefs.GetInt("MaxWorldUnlocked", 1);
		Coins = UserPrefs.GetInt("Coins", 0);
		SecondaryCurrency = UserPrefs.GetInt("SecondaryCurrency", 0);
	}

	public void SaveUserPrefs()
	{
		UserPrefs.SetString("UserId", UserId.ToString());
		UserPrefs.SetString("Name", Name ?? string.Empty);
		UserPrefs.SetString("FacebookId", FacebookId ?? string.Empty);
		UserPrefs.SetString("ABVariant", ABVariant ?? string.Empty);
		// CurrentLevel in UserPrefs only grows: saving 7 over a stored 9 keeps 9.
		if (CurrentLevel > UserPrefs.GetInt("CurrentLevel", 0))
		{
			UserPrefs.SetInt("CurrentLevel", CurrentLevel);
		}
		UserPrefs.SetInt("MaxWorldUnlocked", MaxWorldUnlocked);
		// CoinsPanel shows this key, less its own FakeSpentCoins.
		UserPrefs.SetInt("Coins", Coins);
		UserPrefs.SetInt("SecondaryCurrency", SecondaryCurrency);
		UserPrefs.Save();
	}

	static double Number(JSONObject json, string key, double fallback)
	{
		JSONObject field = json[key];
		// A key of another JSON type, such as a number sent as text, counts as missing.
		return field != null && field.type == JSONObject.Type.NUMBER ? field.n : fallback;
	}

	static string Text(JSONObject json, string key, string fallback)
	{
		JSONObject field = json[key];
		return field != null && field.type == JSONObject.Type.STRING ? field.str : fallback;
	}
}

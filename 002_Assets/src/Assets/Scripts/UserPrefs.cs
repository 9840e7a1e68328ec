using UnityEngine;

// The game's own key store: the player's progress and flags, kept in PlayerPrefs (the same keys PlayerPrefs reads elsewhere).
public static class UserPrefs
{
	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static string GetString(string key, string defaultValue = "")
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}

/*
 * Static lookup of localized strings, loaded from a JSON object in a Resources TextAsset named
 * after the current language in lower case, such as "texts/english". Strings are loaded on first
 * use or by Preload, and reloaded by ChangeLocalization.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class LocalizationManager
{
	public static string TextLocation = "texts/";

	/// <summary>
	/// ChangeLocalization switches only to languages in this list.
	/// </summary>
	public static List<SystemLanguage> SupportedLanguages = new List<SystemLanguage>
	{
		SystemLanguage.Swedish,
		SystemLanguage.English
	};

	private static SystemLanguage currentLanguage = SystemLanguage.English;

	private static Dictionary<string, string> strings;

	public static SystemLanguage CurrentLanguage => currentLanguage;

	public static void Preload()
	{
		if (strings == null)
		{
			FillStrings();
		}
	}

	public static string GetString(string key)
	{
		if (strings == null)
		{
			FillStrings();
		}
		// A missing key returns "LOC_MISSING: " plus the key. If the asset failed to load, the
		// dictionary is empty and every key gives this.
		strings.TryGetValue(key, out var value);
		if (value != null)
		{
			return value;
		}
		return "LOC_MISSING: " + key;
	}

	public static string GetFormattedString(string key, params object[] args)
	{
		string @string = GetString(key);
		// string.Format throws a FormatException if the text references more placeholders than
		// there are args.
		return string.Format(@string, args);
	}

	private static void FillStrings()
	{
		strings = new Dictionary<string, string>();
		TextAsset textAsset = Resources.Load<TextAsset>(TextLocation + currentLanguage.ToString().ToLower());
		if (textAsset == null)
		{
			return;
		}
		foreach (KeyValuePair<string, JToken> item in JObject.Parse(textAsset.text))
		{
			strings.Add(item.Key, item.Value.ToString());
		}
	}

	public static void ChangeLocalization(SystemLanguage language)
	{
		if (SupportedLanguages.Contains(language))
		{
			// An unsupported language keeps the current one, but the strings are still reloaded.
			currentLanguage = language;
		}
		FillStrings();
	}
}

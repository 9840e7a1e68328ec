/*
 * Looks up localized strings by key, trying the table for the device language first and a default
 * table second. Init stores the defaults and loads the locale table through ResourceLoader. On
 * first use, each getter calls Init with the en-us table if nothing has initialized it. Missing or
 * empty entries come back as the key wrapped in !!!.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class TextResource
{
	private static Dictionary<string, string> textSnippets;
    private static bool isInitialized = false;
    private static Dictionary<string, string> defaultSnippets = null;

	public static void Init(Dictionary<string, string> textDictionary)
	{
        isInitialized = true;
		defaultSnippets = textDictionary;
        textSnippets = new ResourceLoader().LoadTextResource(GetCurrentLocale());
	}

	/// <summary>
	/// Skips the locale table and reads only the defaults.
	/// </summary>
	public static string GetDefaultString(string resourceName)
	{
        if (!isInitialized)
        {
            Init(new ResourceLoader().LoadTextResource("en-us"));
        }

		string text = null;
		defaultSnippets.TryGetValue(resourceName, out text);
		return !String.IsNullOrEmpty(text) ? text : String.Format("!!!{0}!!!", resourceName);
	}

	public static string GetString(string resourceName)
	{
        if (!isInitialized)
        {
            Init(new ResourceLoader().LoadTextResource("en-us"));
        }

		string text = null;
		if (!textSnippets.TryGetValue(resourceName, out text))
		    defaultSnippets.TryGetValue(resourceName, out text);
		return !String.IsNullOrEmpty(text) ? text : String.Format("!!!{0}!!!", resourceName);
	}

	/// <summary>
	/// Format arguments are applied only to found text; the !!! fallback ignores them.
	/// </summary>
	public static string GetStringFormat(string resourceName, params object[] args)
	{
        if (!isInitialized)
        {
            Init(new ResourceLoader().LoadTextResource("en-us"));
        }

		string text = null;
		if (!textSnippets.TryGetValue(resourceName, out text))
			defaultSnippets.TryGetValue(resourceName, out text);
		return !String.IsNullOrEmpty(text) ? String.Format(text, args) : String.Format("!!!{0}!!!", resourceName);
	}

	/// <summary>
	/// Only Swedish maps to its own table; every other language uses en-us.
	/// </summary>
	public static string GetCurrentLocale()
	{
		switch (UnityEngine.Application.systemLanguage) {
		case SystemLanguage.Swedish:
			return "sv-se";
		case SystemLanguage.English:
			return "en-us";
		default:
			return "en-us";
		}
	}
}

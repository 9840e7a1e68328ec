/*
 * Loads a locale's text table from the Resources asset locale/text.<code> as a flat JSON object of
 * string keys and values, returning an empty dictionary when the asset is missing.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

public class ResourceLoader {
	public Dictionary<string, string> LoadTextResource(string languageCode) 
	{
		string resourceString = "locale/text." + languageCode;
		TextAsset filePath = Resources.Load (resourceString) as TextAsset;
		if (filePath == null)
			return new Dictionary<string, string> ();

		return JsonConvert.DeserializeObject<Dictionary<string, string>> (filePath.text);
	}
}

/*
 * Provides static string settings read lazily from JSON text assets in Resources. Base
 * "AppSettings" values are loaded first, then overlaid by "AppSettings_Release" or
 * "AppSettings_Dev".
 */
using UnityEngine;
using System.Collections.Generic;

public class AdventureSettings
{
	static Dictionary<string,string> settings = new Dictionary<string, string>();

	public static string FacebookAppURL{ get { return getSetting("FacebookAppURL"); } }
	public static string StudioName{ get { return getSetting("StudioName"); } }
	public static string AppName{ get { return getSetting("AppName"); } }
	public static string BundleIdentifier{ get { return getSetting("BundleIdentifier"); } }
	public static string AppVersion{ get { return getSetting("AppVersion"); } }
	public static string Endpoint{ get { return getSetting("Endpoint"); } }
	public static string ImagePath{ get { return getSetting("ImagePath"); } }
    public static string HostName { get { return getSetting("HostName"); } }
	public static string StatsdServer{ get { return getSetting("StatsdServer"); } }
	public static string FacebookPayURL{ get { return getSetting("FacebookPayURL"); } }
	public static string AssetBundlePath{ get { return getSetting("AssetBundlePath"); } }

	/// <summary>
	/// Overlay keys replace base keys. For example, an "Endpoint" in both files takes the release
	/// or dev value.
	/// </summary>
	public static void FillSettings (bool isRelease)
	{
		settings.Clear();

		TextAsset asset = Resources.Load ("AppSettings") as TextAsset;
		
		var builder = Newtonsoft.Json.Linq.JObject.Parse (asset.text);
		foreach (var node in builder) {
			settings.Add(node.Key,node.Value.ToString());
		}

		string path = isRelease?"AppSettings_Release":"AppSettings_Dev";
		
		asset = Resources.Load(path) as TextAsset;
		builder = Newtonsoft.Json.Linq.JObject.Parse (asset.text);
		foreach (var node in builder) {
			if(settings.ContainsKey(node.Key)){
				settings.Remove(node.Key);
			}
			settings.Add(node.Key,node.Value.ToString());
		}
	}

	/// <summary>
	/// Release settings are used when the build is not a debug build. A missing key reloads both
	/// files, and a key absent from both makes the dictionary indexer throw KeyNotFoundException.
	/// </summary>
	private static string getSetting(string key)
	{
		bool isRelease = !Debug.isDebugBuild;
		if (!settings.ContainsKey(key)) {
			FillSettings(isRelease);
		}
		return settings[key];
	}
}

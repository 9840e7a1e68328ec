// Stand-in for Unity's PlayerPrefs: ints, floats and strings kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;
		static string storeDir;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		/// <summary>The values of the current data folder (read again when the folder changes).</summary>
		static Store Data
		{
			get
			{
				// The values are kept in a JSON file under Application.persistentDataPath and are
				// read again whenever that path changes, which drops any values not yet saved.
				// Unity keeps PlayerPrefs in a platform store such as the Windows registry, apart
				// from that folder.
				if (store == null || storeDir != Application.persistentDataPath)
				{
					storeDir = Application.persistentDataPath;
					store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
				}
				return store;
			}
		}

		static void Remove(string key)
		{
			Data.Ints.Remove(key);
			Data.Floats.Remove(key);
			Data.Strings.Remove(key);
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			Data.Ints[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Remove(key);
			Data.Floats[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Remove(key);
			Data.Strings[key] = value;
		}

		public static int GetInt(string key) => GetInt(key, 0);

		public static int GetInt(string key, int defaultValue) => Data.Ints.TryGetValue(key, out int v) ? v : defaultValue;

		public static float GetFloat(string key) => GetFloat(key, 0f);

		public static float GetFloat(string key, float defaultValue) => Data.Floats.TryGetValue(key, out float v) ? v : defaultValue;

		public static string GetString(string key) => GetString(key, "");

		public static string GetString(string key, string defaultValue) => Data.Strings.TryGetValue(key, out string v) ? v : defaultValue;

		public static bool HasKey(string key) => Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);

		public static void DeleteAll() => store = new Store();

		/// <summary>Writes the values to the file.</summary>
		public static void Save()
		{
			Store s = Data;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(s));
		}
	}
}

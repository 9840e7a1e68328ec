// Stand-in for Easy Save 2 (ES2): values saved as JSON in files under Application.persistentDataPath; "file?tag=name" names a value in a file.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ES2
{
	static void Split(string identifier, out string file, out string tag)
	{
		int q = identifier.IndexOf('?');
		file = Path.Combine(Application.persistentDataPath, q < 0 ? identifier : identifier.Substring(0, q));
		tag = "";
		if (q >= 0)
			foreach (string part in identifier.Substring(q + 1).Split('&'))
				if (part.StartsWith("tag="))
					tag = part.Substring(4);
	}

	static JObject Read(string file)
	{
		if (!File.Exists(file))
			return new JObject();
		using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None })
			return JObject.Load(reader);
	}

	public static bool Exists(string identifier)
	{
		Split(identifier, out string file, out string tag);
		return File.Exists(file) && (tag == "" || Read(file)[tag] != null);
	}

	public static void Save<T>(T param, string identifier)
	{
		Split(identifier, out string file, out string tag);
		JObject values = Read(file);
		values[tag] = param == null ? JValue.CreateNull() : JToken.FromObject(param);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, values.ToString(Formatting.None));
	}

	public static T Load<T>(string identifier)
	{
		Split(identifier, out string file, out string tag);
		JToken value = Read(file)[tag];
		if (value == null)
			throw new InvalidOperationException("ES2: nothing saved as " + identifier);
		return value.ToObject<T>();
	}

	public static void Delete(string identifier)
	{
		Split(identifier, out string file, out string tag);
		if (tag == "")
			File.Delete(file);
		else if (File.Exists(file))
		{
			JObject values = Read(file);
			values.Remove(tag);
			File.WriteAllText(file, values.ToString(Formatting.None));
		}
	}
}

namespace ES2Types
{
	// Named by a using alias in the game (CBBoostManager); nothing reads it.
	public class Event { }
}

namespace ES2Internal
{
	// The game only names this namespace in using lines.
	internal static class Marker { }
}

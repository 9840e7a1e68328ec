// Stand-in for the JSONObject parser: a tree of JSON values read through Newtonsoft.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type;
	public string str;            // text of a string, number or bool
	public double n;              // value of a number (or of a string holding one)
	public bool b;                // value of a bool (or of a string "true")
	public List<JSONObject> list; // items of an array, values of an object
	public List<string> keys;     // keys of an object, in the order of list
	readonly JToken token;

	// Text that is not JSON gives a NULL object.
	public JSONObject(string text)
		: this(Parse(text))
	{
	}

	JSONObject(JToken value)
	{
		token = value ?? JValue.CreateNull();
		switch (token.Type)
		{
			case JTokenType.Object:
				type = Type.OBJECT;
				keys = ((JObject)token).Properties().Select(p => p.Name).ToList();
				list = ((JObject)token).Properties().Select(p => new JSONObject(p.Value)).ToList();
				break;
			case JTokenType.Array:
				type = Type.ARRAY;
				list = token.Select(t => new JSONObject(t)).ToList();
				break;
			case JTokenType.Integer:
			case JTokenType.Float:
				type = Type.NUMBER;
				n = (double)token;
				str = ((double)token).ToString(CultureInfo.InvariantCulture);
				break;
			case JTokenType.Boolean:
				type = Type.BOOL;
				b = (bool)token;
				str = b ? "true" : "false";
				break;
			case JTokenType.Null:
			case JTokenType.Undefined:
				type = Type.NULL;
				break;
			default:
				type = Type.STRING;
				str = (string)token;
				double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out n);
				bool.TryParse(str, out b);
				break;
		}
	}

	static JToken Parse(string text)
	{
		if (string.IsNullOrEmpty(text))
			return null;
		try
		{
			using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
				return JToken.ReadFrom(reader);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	// A field of an object; null where there is none.
	public JSONObject this[string key]
	{
		get
		{
			int i = keys == null ? -1 : keys.IndexOf(key);
			return i < 0 ? null : list[i];
		}
	}

	public JSONObject this[int index]
	{
		get { return list[index]; }
	}

	public int Count
	{
		get { return list == null ? 0 : list.Count; }
	}

	public bool IsNull
	{
		get { return type == Type.NULL; }
	}

	public bool HasField(string key)
	{
		return keys != null && keys.Contains(key);
	}

	public override string ToString()
	{
		return token.ToString(Formatting.None);
	}
}

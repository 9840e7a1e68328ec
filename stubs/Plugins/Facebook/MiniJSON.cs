// Stand-in for Facebook.MiniJSON: Json.Deserialize/Serialize over Newtonsoft, with MiniJSON's result types.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Dictionary<string, object>, List<object>, long, double, string, bool or null; null for text that is not JSON.
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				return Plain(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		static object Plain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object: return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
				case JTokenType.Array: return token.Select(Plain).ToList();
				case JTokenType.Integer: return (long)token;
				case JTokenType.Float: return (double)token;
				case JTokenType.Boolean: return (bool)token;
				case JTokenType.Null: case JTokenType.Undefined: return null;
				default: return (string)token;
			}
		}
	}
}

// Stand-in for the game's server: an HttpListener on 127.0.0.1 that answers the game's routes; state in memory, saved to a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
	public partial class Server : IDisposable
	{
		public static event Action<string> Log;

		readonly int port;
		readonly string stateFile;
		readonly Dictionary<string, Func<Call, object>> routes = new Dictionary<string, Func<Call, object>>(StringComparer.OrdinalIgnoreCase);
		HttpListener listener;
		Thread thread;
		State state = new State();
		string saved;

		public Server(int port, string stateFile)
		{
			this.port = port;
			this.stateFile = stateFile;
			AddRoutes();
		}

		public void Start()
		{
			if (File.Exists(stateFile))
			{
				saved = File.ReadAllText(stateFile);
				state = JsonConvert.DeserializeObject<State>(saved) ?? new State();
			}
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "Backend" };
			thread.Start();
		}

		public void Dispose()
		{
			if (listener != null && listener.IsListening)
			{
				listener.Stop();
			}
			listener?.Close();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				try { Answer(context); }
				catch (Exception e) { Log?.Invoke("error " + e.Message); }
			}
		}

		void Answer(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			string body;
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			Log?.Invoke(context.Request.HttpMethod + " " + path + " " + body);
			var call = new Call(Parse(body), state);
			int status = 200;
			object reply;
			Func<Call, object> handler;
			if (!routes.TryGetValue(path.Trim('/'), out handler))
			{
				status = 404;
				reply = new { Error = "NoSuchRoute" };
			}
			else if (call.User == null && !path.ToLowerInvariant().Contains("/authenticate"))
			{
				status = 401;
				reply = new { Error = "InvalidToken" };
			}
			else
			{
				try { reply = handler(call); }
				catch (Exception e) { reply = new Reply(500, new { Error = e.GetType().Name, e.Message }); }
				if (reply is Reply r)
				{
					status = r.Status;
					reply = r.Body;
				}
			}
			string text = JsonConvert.SerializeObject(reply);
			Save();
			Log?.Invoke(status + " " + path + " " + text);
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		void Save()
		{
			string text = JsonConvert.SerializeObject(state, Formatting.Indented);
			if (text == saved)
			{
				return;
			}
			File.WriteAllText(stateFile + ".tmp", text);
			File.Move(stateFile + ".tmp", stateFile, true);
			saved = text;
		}

		// Form fields (application/x-www-form-urlencoded, or a JSON object); "key[]" and "key[n]" join "key".
		static Dictionary<string, List<string>> Parse(string body)
		{
			var fields = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
			void Add(string key, string value)
			{
				key = Regex.Replace(key, @"\[\d*\]$", "");
				if (!fields.TryGetValue(key, out var list))
				{
					fields[key] = list = new List<string>();
				}
				list.Add(value);
			}
			string text = body.Trim();
			if (text.StartsWith("{"))
			{
				foreach (var p in JObject.Parse(text).Properties())
				{
					if (p.Value is JArray array)
						foreach (var item in array) Add(p.Name, item.ToString());
					else
						Add(p.Name, p.Value.ToString());
				}
				return fields;
			}
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int i = pair.IndexOf('=');
				string key = i < 0 ? pair : pair.Substring(0, i);
				string value = i < 0 ? "" : pair.Substring(i + 1);
				Add(Uri.UnescapeDataString(key.Replace('+', ' ')), Uri.UnescapeDataString(value.Replace('+', ' ')));
			}
			return fields;
		}
	}

	public class Reply
	{
		public int Status;
		public object Body;
		public Reply(int status, object body) { Status = status; Body = body; }
	}

	// One request: its form fields and the user its Token names.
	public class Call
	{
		readonly Dictionary<string, List<string>> fields;
		public readonly State State;
		public readonly User User;

		public Call(Dictionary<string, List<string>> fields, State state)
		{
			this.fields = fields;
			State = state;
			string token = Str("Token");
			User = token == "" ? null : state.Users.FirstOrDefault(u => u.Token == token);
		}

		public string Str(string key)
		{
			return fields.TryGetValue(key, out var list) && list.Count > 0 ? list[0] : "";
		}

		public int Int(string key)
		{
			int.TryParse(Str(key), out int n);
			return n;
		}

		public long Long(string key)
		{
			long.TryParse(Str(key), out long n);
			return n;
		}

		// A list field: repeated keys, a JSON array string, or comma-separated values.
		public List<string> List(string key)
		{
			if (!fields.TryGetValue(key, out var list))
			{
				return null;
			}
			if (list.Count == 1 && list[0].TrimStart().StartsWith("["))
			{
				return JArray.Parse(list[0]).Select(t => t.ToString()).ToList();
			}
			if (list.Count == 1)
			{
				return list[0].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
			}
			return list;
		}
	}

	public class State
	{
		public long NextId = 1001;
		public List<User> Users = new List<User>();
		public List<Gift> Gifts = new List<Gift>();
		public List<Gift> Requests = new List<Gift>();
		public HashSet<string> Transactions = new HashSet<string>();
	}

	public class User
	{
		public long UserId;
		public string Token, DeviceId, FacebookId, Name = "", ABVariant, AndroidPushToken = "";
		public int Coins, Lives = 5, CurrentLevel, MaxWorldUnlocked = 1, FlowerDust;
		public DateTime LifeTime, UnlimitedLifeUntil;
		public int DailyBonusDay;
		public DateTime LastClaim;
		public int AvatarHead, AvatarBody, AvatarTexture, AvatarExtra;
		public Dictionary<int, int> Boosts = new Dictionary<int, int>();
		public Dictionary<int, LevelScore> Levels = new Dictionary<int, LevelScore>();
		public List<string> Friends = new List<string>();
		public int KnownFriends, NewFriends;
		public List<RecipeSlot> Recipes = new List<RecipeSlot>();
	}

	public class LevelScore
	{
		public int Highscore, Stars;
	}

	public class Gift
	{
		public long GiftId, From, To;
		public int GiftType, GiftValue;
	}

	public class RecipeSlot
	{
		public long Id;
		public int Type;
		public DateTime? Finish;
	}
}

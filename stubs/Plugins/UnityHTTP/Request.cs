// Stand-in for UnityHTTP (HTTP.Request, HTTP.Response, HTTP.ResponseCallbackDispatcher): real HTTP with System.Net.Http, answers handed back on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace HTTP
{
	public class Response
	{
		public int status;
		public string Text;

		public override string ToString()
		{
			return status + " " + Text;
		}
	}

	public class Request
	{
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		public static bool ShouldQuit;

		readonly string method;
		readonly string uri;
		readonly Hashtable data;
		public int maximumRetryCount;
		public bool isDone;
		public Response response;

		public Request(string method, string uri, Hashtable data = null)
		{
			this.method = method;
			this.uri = uri;
			this.data = data;
		}

		internal string Describe()
		{
			return method + " " + uri;
		}

		// Sends on a worker; the callback runs on the frame loop (unless the dispatcher was cleared or the game is quitting).
		public void Send(Action<Request> callback = null, int timeout = 15000)
		{
			isDone = false;
			response = null;
			UnityEngine.Engine.BeginOutsideWork();
			Task.Run(async () =>
			{
				Response answered = null;
				Exception failure = null;
				for (int attempt = 0; ; attempt++)
				{
					try
					{
						using (var cts = new CancellationTokenSource(timeout))
						using (var message = new HttpRequestMessage(new HttpMethod(method), uri))
						{
							if (data != null && method.ToUpperInvariant() != "GET")
							{
								var fields = new List<KeyValuePair<string, string>>();
								foreach (DictionaryEntry entry in data)
									foreach (object value in entry.Value is ICollection list ? list : new[] { entry.Value })
										fields.Add(new KeyValuePair<string, string>(Convert.ToString(entry.Key, CultureInfo.InvariantCulture), Convert.ToString(value, CultureInfo.InvariantCulture)));
								message.Content = new FormUrlEncodedContent(fields);
							}
							using (var answer = await client.SendAsync(message, cts.Token))
								answered = new Response { status = (int)answer.StatusCode, Text = await answer.Content.ReadAsStringAsync(cts.Token) };
						}
						break;
					}
					catch (Exception e)
					{
						if (attempt >= maximumRetryCount || ShouldQuit)
						{
							failure = e;
							break;
						}
					}
				}
				ResponseCallbackDispatcher.Singleton.Enqueue(this, callback, answered, failure);
				UnityEngine.Engine.EndOutsideWork();
			});
		}
	}

	public class ResponseCallbackDispatcher
	{
		public static ResponseCallbackDispatcher Singleton { get; } = new ResponseCallbackDispatcher();

		readonly List<Request> pending = new List<Request>();

		internal void Enqueue(Request request, Action<Request> callback, Response answered, Exception failure)
		{
			if (Request.ShouldQuit)
				return;
			lock (pending)
				pending.Add(request);
			UnityEngine.Engine.Post(() =>
			{
				bool wanted;
				lock (pending)
					wanted = pending.Remove(request);
				request.response = answered;
				if (failure != null)
					UnityEngine.Debug.Log("HTTP " + request.Describe() + " failed: " + failure.Message);
				request.isDone = true;
				if (wanted && callback != null)
					callback(request);
			});
		}

		// Drops the answers that have arrived but not yet been handed to their callbacks.
		public void ClearAllPendingRequests()
		{
			lock (pending)
				pending.Clear();
		}
	}
}

using UnityEngine;

namespace AdventureFramework.Metrics
{
	// A real-time metrics sink of the game (statsd over TCP, Adjust).
	public interface IRealTimeLogger
	{
	}

	// Stand-in for the statsd TCP logger: keeps the address it would send to; nothing leaves the machine.
	public class RealTimeAsyncTcpLogger : IRealTimeLogger
	{
		public readonly int Port;
		public readonly string Host;

		public RealTimeAsyncTcpLogger(int port, string host)
		{
			Port = port;
			Host = host;
			Debug.Log("Metrics: TCP logger for " + host + ":" + port + " (nothing is sent)");
		}
	}

	// Stand-in for the Adjust logger: nothing leaves the machine.
	public class RealTimeAdjust : IRealTimeLogger
	{
	}

	// Stand-in for Google Cloud Messaging registration (push notifications): the request is logged; no token comes back.
	public class GCM : MonoBehaviour
	{
		public void Register()
		{
			Debug.Log("GCM: push registration asked (no push service here)");
		}
	}
}

// Stand-in for the TabTale PSDK (TabTale.Plugins.PSDK): setup succeeds, no ad location is ever ready, calls recorded in PSDKMgr.Events.
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable CS0067 // events of ads and app life cycle that the stand-in never raises

namespace TabTale.Plugins.PSDK
{
	public enum AppLifeCycleResumeState { Resume, NewSession }

	public interface IPsdkAppLifeCycleManager { void SetConfigParams(int sessionTimeout, int restartTimeout); }
	public interface IPsdkLocationManagerService { }
	public interface IPsdkAppShelf { bool IsLocationReady(string location); void Show(string location); }
	public interface IPsdkAnalytics { }
	public interface IPsdkAppsFlyer { void ReportPurchase(string price, string currency); }

	public static class PsdkSingleton<T> where T : new()
	{
		public static T Instance { get; } = new T();
	}

	public class PsdkStartupListnerService
	{
		public event Action onPsdkReady;
		internal void Ready() { onPsdkReady?.Invoke(); }
	}

	public class PsdkLocationListnerService
	{
		public event Action<string> onLocationLoadedEvent;
		public event Action<string, string> onLocationFailedEvent;
		public event Action<string> onShownEvent;
		public event Action<string> onClosedEvent;
		public event Action onConfigurationLoadedEvent;
		internal void ConfigurationLoaded() { onConfigurationLoadedEvent?.Invoke(); }
	}

	public class PsdkAppShelfListnerService
	{
		public event Action<AudioClip> onPlaySoundEvent;
	}

	public class PsdkEventSystem
	{
		public event Action<AppLifeCycleResumeState> onResumeEvent;
	}

	public class PSDKMgr : IPsdkAppLifeCycleManager, IPsdkLocationManagerService, IPsdkAppShelf, IPsdkAnalytics, IPsdkAppsFlyer
	{
		public static PSDKMgr Instance { get; } = new PSDKMgr();

		// What the game asked of the PSDK, one line a call.
		public static readonly List<string> Events = new List<string>();

		/// <summary>
		/// configJson and language are not read and the result is always true; on a later frame it
		/// raises configuration-loaded, then ready, where the real SDK first loads the given
		/// configuration.
		/// </summary>
		public bool Setup(string configJson, string language)
		{
			Events.Add("Setup");
			Engine.Post(() =>
			{
				PsdkSingleton<PsdkLocationListnerService>.Instance.ConfigurationLoaded();
				PsdkSingleton<PsdkStartupListnerService>.Instance.Ready();
			});
			return true;
		}

		public IPsdkAppLifeCycleManager GetAppLifecycleManager() { return this; }
		public IPsdkLocationManagerService GetLocationManagerService() { return this; }
		public IPsdkAppShelf GetAppShelf() { return this; }
		public IPsdkAnalytics GetAnalyticsService(bool start) { return this; }
		public IPsdkAppsFlyer GetAppsFlyerService() { return this; }

		public void SetConfigParams(int sessionTimeout, int restartTimeout) { Events.Add("SetConfigParams " + sessionTimeout + " " + restartTimeout); }
		public bool IsLocationReady(string location) { return false; }
		public void Show(string location) { Events.Add("Show " + location); }
		public void ReportPurchase(string price, string currency) { Events.Add("ReportPurchase " + price + " " + currency); }
	}
}

/*
 * Wraps the PSDK in a lazily created singleton that survives scene loads. Awake hooks the PSDK
 * listener events, and Start sets the PSDK up and caches its services. OnPsdkReady sets IsReady
 * and raises PsdkLoadComplete. Loaded location names collect in LoadedLocations, which
 * AppShelfIsLoaded checks for moreApps. Shown and closed events lock or unlock world scrolling and
 * toggle the background given to ShowAppShelf. OnDestroy removes the same handlers that Awake
 * added.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TabTale.Plugins.PSDK;
using QUATELOR.Game.Level;

//static-single-instance implemntation to manage the PSDK
//It will singal all ready events via events
public class PSDKWrapper : MonoBehaviour
{
    private static PSDKWrapper inst;
    public bool GoToMainMenuWhenAppShelfClosed;

    public static PSDKWrapper Instance
    {                          
        // On first access, creates a new GameObject named PSDKWrapper that holds the component;
        // later calls return the cached one.
        get
        {
            //create a new gameobject that will hold the C# object
            return inst ?? (inst = new GameObject("PSDKWrapper").AddComponent<PSDKWrapper>());
        }
    }
    public bool IsReady {get;private set;}

    public delegate void PsdkWrapperEvent();
    public PsdkWrapperEvent PsdkLoadComplete; //all PSDK loaded
    public PsdkWrapperEvent PsdkChartBoostEnd;

    //important pSDK services
    public TabTale.Plugins.PSDK.IPsdkAppLifeCycleManager AppLifeCycleManger;
    public TabTale.Plugins.PSDK.IPsdkLocationManagerService LocationManagerService;
    public TabTale.Plugins.PSDK.IPsdkAppShelf AppShelf;
    public TabTale.Plugins.PSDK.IPsdkAnalytics Flurry;
    public TabTale.Plugins.PSDK.IPsdkAppsFlyer AppsFlyer;

    public GameObject AppShelfBg;
    public List<string> LoadedLocations = new List<string>();


    //Subscribe for psdk events
	public void Awake()
    {
        // Kept across scene loads so the subscriptions made below stay active.
        DontDestroyOnLoad(gameObject);

        PsdkSingleton<PsdkStartupListnerService>.Instance.onPsdkReady += OnPsdkReady;

        PsdkSingleton<PsdkLocationListnerService>.Instance.onLocationLoadedEvent += OnLocationLoaded;
        PsdkSingleton<PsdkLocationListnerService>.Instance.onLocationFailedEvent += OnLocationFailed;
        PsdkSingleton<PsdkLocationListnerService>.Instance.onShownEvent += OnShown;
        PsdkSingleton<PsdkLocationListnerService>.Instance.onClosedEvent += OnClosed;

        PsdkSingleton<PsdkLocationListnerService>.Instance.onConfigurationLoadedEvent += OnConfigurationLoaded;

        PsdkSingleton<PsdkAppShelfListnerService>.Instance.onPlaySoundEvent += AppShelfOnPlaySound;

        PsdkSingleton<PsdkEventSystem>.Instance.onResumeEvent += onPsdkResume;
	}

	//<summary>
	// Starts the PSDK and stores its services inside the class
	// </summary>
    public void Start()
    {
        //start the PSDK system. You should ALWAYSH call it on a start event.
		if (PSDKMgr.Instance.Setup(null, null))
        {
            // Services are fetched only when Setup succeeds; otherwise all five fields stay null,
            // and ReportPurchase checks AppsFlyer for that case.
            AppLifeCycleManger = PSDKMgr.Instance.GetAppLifecycleManager();
            AppLifeCycleManger.SetConfigParams(300, 3600);
            LocationManagerService = PSDKMgr.Instance.GetLocationManagerService();
			AppsFlyer = PSDKMgr.Instance.GetAppsFlyerService();
            AppShelf = PSDKMgr.Instance.GetAppShelf();
            Flurry = PSDKMgr.Instance.GetAnalyticsService(true);
        }
    }

	//<summary>
	// Event hooks off
	// </summary>
    private void OnDestroy()
    {
        // Removes exactly the handlers added in Awake, so these events no longer call into a
        // destroyed wrapper.
        PsdkSingleton<PsdkStartupListnerService>.Instance.onPsdkReady -= OnPsdkReady;

        PsdkSingleton<PsdkLocationListnerService>.Instance.onLocationLoadedEvent -= OnLocationLoaded;
        PsdkSingleton<PsdkLocationListnerService>.Instance.onLocationFailedEvent -= OnLocationFailed;
        PsdkSingleton<PsdkLocationListnerService>.Instance.onShownEvent -= OnShown;
        PsdkSingleton<PsdkLocationListnerService>.Instance.onClosedEvent -= OnClosed;

        PsdkSingleton<PsdkLocationListnerService>.Instance.onConfigurationLoadedEvent -= OnConfigurationLoaded;

        PsdkSingleton<PsdkAppShelfListnerService>.Instance.onPlaySoundEvent -= AppShelfOnPlaySound;

        PsdkSingleton<PsdkEventSystem>.Instance.onResumeEvent -= onPsdkResume;
    }

    public bool ShouldGamesButtonShow()
    {
        return true;
    }

	void OnPsdkReady()
    {
        // Set before PsdkLoadComplete is raised, so handlers already see IsReady as true; nothing
        // is raised if no handler is attached.
        IsReady = true;

        if (PsdkLoadComplete != null) PsdkLoadComplete();
    }

    void onPsdkResume(AppLifeCycleResumeState rs)
    {
    }

    public static bool AppShelfIsLoaded()
    {
        // Goes through Instance, so it creates the wrapper if none exists; it is true once a
        // loaded event for moreApps has arrived.
        return Instance.LoadedLocations.Contains("moreApps");
    }

    public void ShowChartBoost()
    {
    }

    private void OnApplicationFocus(bool focus)
    {
    }

    //Location Manager callbacks
    void OnConfigurationLoaded()
    {
    }

    void OnClosed(string location)
    {
        // Undoes OnShown: it unlocks world scrolling and hides the stored background, if one was
        // given.
        WorldMediator.Instance.WorldScrollLocked = false;
        if (AppShelfBg)
            AppShelfBg.SetActive(false);

        if (location == "moreApps" && GoToMainMenuWhenAppShelfClosed)
        {
            // Cleared before loading, so the return to MainMenu happens once and must be requested
            // again for a later close.
            GoToMainMenuWhenAppShelfClosed = false;
            AsyncLevelLoader.Instance.LoadLevel("MainMenu");
        }
    }

    public void ShowAppShelf(GameObject bg)
    {
        // Stored even when the shelf is not shown, so that OnShown and OnClosed toggle this
        // background.
        AppShelfBg = bg;

        if (AppShelf.IsLocationReady("moreApps"))
        {
            AppShelf.Show("moreApps");
        }
    }

    void OnShown(string location)
    {
        WorldMediator.Instance.WorldScrollLocked = true;
        if (AppShelfBg)
            AppShelfBg.SetActive(true);
    }

    void OnLocationFailed(string location, string psdkError)
    {
    }

    void OnLocationLoaded(string location)
    {
        // A location loaded twice is listed twice; Contains checks are unaffected.
        LoadedLocations.Add(location);
    }

    void onConfigurationLoadedEvent(string location)
    {
    }

    void AppShelfOnPlaySound(AudioClip clip)
    {
        // The AudioSource is added on the first sound and reused afterwards through the
        // component's audio shortcut.
        if (!audio)
        {
            gameObject.AddComponent<AudioSource>();
        }
        audio.clip = clip;
        audio.volume = CBAudioManager.volume;
        audio.Play();
    }

    //Purchase info
    public void ReportPurchase(double cost, string currency)
    {
        if (AppsFlyer == null)
        {
            return;
        }
        try
        {
            // The current culture is cloned so that only the copy's decimal separator changes;
            // with it, 1.99 is sent as "1.99" even under a culture that writes "1,99".
            System.Globalization.CultureInfo customCulture = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
            customCulture.NumberFormat.NumberDecimalSeparator = ".";
            AppsFlyer.ReportPurchase(cost.ToString(customCulture), currency);
            Debug.Log("AppsFlyer::ReportPurchase " + cost.ToString(customCulture) + " " + currency);
        }
        catch (Exception ex)
        {
            // Failures are only logged, so a reporting error never reaches the caller.
            Debug.Log(ex);
        }
    }
}

/*
 * Runs startup on the load screen as a single persistent object. It authenticates the player
 * against the backend, using Facebook credentials when the SDK is logged in and a stored device id
 * otherwise, then fetches user info and friends info, and finally hands off to an async scene
 * load. Facebook wrapper callbacks lead into authenticateAtStart or AuthenticateUser. The HTTP
 * callback OnUserAuthenticated stores the token and posts it to get user info, and userInfoLoaded
 * starts preloading and continues level loading through the info-loaded handlers. Each frame,
 * Update checks the level-loading flags and a countdown, then calls launchGame or
 * forceStartWithoutAuthentication, which releases the waiting preload coroutine. The flags
 * fixInProgress, authFlowStarted and startedPreloading stop these flows from starting twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AdventureFramework.Metrics;
using Assets.Account;
using UnityEngine;

[RequireComponent(typeof(LifeManager))]
public class AdventureFrameworkGrandWizard : MonoBehaviour
{
    public delegate void AdventureFrameworkGrandWizardEventDelegate();
    /// <summary>
    /// Fires at the top of every startPreloading call, even when that call then returns early.
    /// </summary>
    public AdventureFrameworkGrandWizardEventDelegate PreLoadStart { get; set; }
    /// <summary>
    /// Raised by the preload coroutine and also by Update when the countdown expires, so listeners
    /// can receive it more than once in one startup.
    /// </summary>
    public AdventureFrameworkGrandWizardEventDelegate PreLoadDone { get; set; }
    public AdventureFrameworkGrandWizardEventDelegate UserInfoLoadingDone { get; set; }
    public AdventureFrameworkGrandWizardEventDelegate FriendInfoLoadingDone { get; set; }

    /// <summary>
    /// AuthenticateUser assigns these two events with '=' rather than '+=', so only the handlers
    /// passed to the latest call receive them.
    /// </summary>
    public event EventHandler<UserAuthenticatedEventArgs> UserAuthenticated;
    public event EventHandler UserInfoLoaded;

    public bool IsFacebook   
    {
        get { return FacebookWrapper.IsFacebookConnected; }
    }
    
    public UserDetails user;
    public bool IsAuthenticated = false;
    public string AuthToken;

    /// <summary>
    /// One-entry request body holding the current token, posted as-is to GetUserInfo.
    /// </summary>
    public Hashtable TokenJSON;
    public List<UserDetails> Friends = new List<UserDetails>();

    public int MinutesBetweenLives = 20;

    private float asyncLoadingPercent;
    
    [HideInInspector]
    public float backendLoadingPercent;
    
    [HideInInspector]
    public float loadingPercent
    {
        // Not clamped. For example, async 100 plus two backend steps of 8.3 gives 116.6.
        get { 
            return asyncLoadingPercent + backendLoadingPercent;
        }
    }

    [HideInInspector]
    public bool HasShownFacebookPopup = false;

    [HideInInspector]
    public bool ShowIntroDebug;

    /// <summary>
    /// Bound to a symbol linked into the native player ("__Internal"); here only HandleLog calls
    /// it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "WriteToLog")]
    public static extern void WriteToLog(string Message);

    #region Singleton
    private static AdventureFrameworkGrandWizard instance;
    private bool hasLoadedLevels = false;
    private bool preloadingDone = false;
    /// <summary>
    /// Becomes true after the first successful full user-info response starts preloading.
    /// authenticateAtStart clears it so the next auth flow can do that again.
    /// </summary>
    private bool firstRun;
    /// <summary>
    /// Seconds that Update counts down before forcing a launch. It is reset to 5.5 or to 11 at
    /// several points in the flow.
    /// </summary>
    private float preloadTimeout = 5.5f;
    /// <summary>
    /// Allows a single reconnect attempt without publish permission; reset when a connect succeeds.
    /// </summary>
    private int facebookLoginRetries = 0;
    /// <summary>
    /// Blocks a second authenticateAtStart until OnLevelWasLoaded sees a scene other than the load
    /// screen.
    /// </summary>
    private bool authFlowStarted = false;
    private static IRealTimeLogger realTimeLogger;

    public IRealTimeLogger CustomLogger;
    private FacebookProfileImageLoader facebookProfileImageLoader = new FacebookProfileImageLoader();
    public const float percentPerBackendRequest = 8.3f;
    private const float MAX_TIME_TO_LOAD = 5.5f;
    public const string LoadScreenName = "loadScreen";

    public string sceneToLoad = "WorldScene";
    /// <summary>
    /// Read by a duplicate instance's Awake on the load screen to restart authentication on the
    /// surviving instance.
    /// </summary>
    public static bool WasInvalidToken;

    /// <summary>
    /// Looked up lazily by GameObject name and then cached. Returns null when no object with that
    /// name exists.
    /// </summary>
    public static AdventureFrameworkGrandWizard Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject initGo = GameObject.Find("AdventureFrameworkGrandWizard");

                if (initGo == null)
                {
                    return null;
                }
                else
                {
                    instance = initGo.GetComponent<AdventureFrameworkGrandWizard>();
                }
            }
            return instance;
        }
    }
    #endregion
    /// <summary>
    /// Base URL copied from AdventureSettings in Awake. Request paths such as "User/GetUserInfo/"
    /// are appended to it with no separator.
    /// </summary>
    public static string Endpoint = string.Empty;
    private static string hostName = string.Empty;
    public IRealTimeLogger RealTimeLogger
    {
        get
        {
            return realTimeLogger;
        }
    }

    public bool HasPlayedALevelThisSession;
    private bool syncLives;
    private bool hasSentToken = false;
    private bool hasAskedForToken;
    /// <summary>
    /// Ensures the preload coroutine starts at most once per auth flow.
    /// </summary>
    private bool startedPreloading;
    /// <summary>
    /// Cooldown flag; FixAuthenticationIssueProgress clears it 15 seconds after it is set.
    /// </summary>
    private bool fixInProgress;
    /// <summary>
    /// The current auth request. While it is non-null and not done, new auth attempts are refused.
    /// </summary>
    private HTTP.Request authReq;

    public void OnApplicationQuit()
    {
        // Tells the HTTP layer to stop before the coroutines are halted.
        HTTP.Request.ShouldQuit = true;
		StopAllCoroutines();

        // "LastTimeInvitePrompt" moves from its default "first" to "second" only while Facebook is
        // connected.
        if (this.IsFacebook && UserPrefs.GetString("LastTimeInvitePrompt", "first") == "first")
        {
            UserPrefs.SetString("LastTimeInvitePrompt", "second");
        }
        if (Application.loadedLevelName == "Match3Scene")
        {
            // Level time is taken from the game's StartTime and rounded by Convert.ToInt32, so
            // 90.6 seconds is reported as 91.
            int secondsSpentOnLevel = Convert.ToInt32((System.DateTime.Now - CandyBanditGame.Instance.StartTime).TotalSeconds);
            MetricsManager.ProgressionLevelExit(Match3Grid.Instance.currentLevel.LevelNumber, 0, secondsSpentOnLevel);
        }
        MetricsManager.SessionEnd();
    }

    /// <summary>
    /// On pause, the metrics session ends and prefs are saved. On resume, the retention start is
    /// logged and pending notifications are checked.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (Application.loadedLevelName == "Match3Scene")
            {
                int secondsSpentOnLevel = Convert.ToInt32((System.DateTime.Now - CandyBanditGame.Instance.StartTime).TotalSeconds);
                MetricsManager.ProgressionLevelExit(Match3Grid.Instance.currentLevel.LevelNumber, 0, secondsSpentOnLevel);
            }
            MetricsManager.SessionEnd();
        }
        else
        {
            MetricsManager.RetentionGameStart();
        }
        if (!pause)
        {
            LocalPushWrapperAndroid.CheckForNotifications();
        }
        if (this.IsFacebook && UserPrefs.GetString("LastTimeInvitePrompt", "first") == "first")
        {
            UserPrefs.SetString("LastTimeInvitePrompt", "second");
        }
        if(pause)
        {
            UserPrefs.Save();
        }
    }
    private void preloadSocketpolicy()
    {
    }

    #region Unity Events
    /// <summary>
    /// Forwards the message and its stack trace to the native WriteToLog.
    /// </summary>
    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        WriteToLog(logString + "/n" + stackTrace);
    }

    private void Awake()
    {
        // A second instance destroys itself. On the load screen it also drops pending HTTP
        // callbacks and, after an invalid-token event, restarts authentication on the surviving
        // instance.
        if (!SetupSingleton())
        {
            if (Application.loadedLevelName == LoadScreenName)
            {
                Debug.Log("stop all coroutines");
                StopAllCoroutines();
                if (HTTP.ResponseCallbackDispatcher.Singleton != null)
                {
                    HTTP.ResponseCallbackDispatcher.Singleton.ClearAllPendingRequests();
                }

                if (WasInvalidToken)
                {
                        instance.authenticateAtStart();
                        WasInvalidToken = false;
                }
            }
            return;
        }
        // Seeds the user from local prefs, so data exists before any server response arrives.
        user = new UserDetails();
        user.FillFromUserPrefs();
        Endpoint = AdventureSettings.Endpoint;
        hostName = AdventureSettings.HostName;
        // Handlers are attached before FacebookWrapper.Init, so callbacks raised during
        // initialisation find them in place.
        FacebookWrapper.OnFacebookLoginSuccess += OnFacebookLoginSuccess;
        FacebookWrapper.OnFacebookLoginCanceled += OnFacebookLoginCanceled;
        FacebookWrapper.OnFacebookLoginFailed += OnFacebookLoginFailed;
        FacebookWrapper.OnFacebookConnectSuccess += OnFacebookConnectSuccess;
        FacebookWrapper.OnFacebookConnectFailed += OnFacebookConnectFailed;
        FacebookWrapper.OnFacebookFriendsLoaded += OnFacebookFriendsLoaded;
        UniRate.Instance.OnPromptedForRating += OnUniratePrompedForRating;
        FacebookWrapper.Init();
        TextResource.Init(new ResourceLoader().LoadTextResource("en-us"));
        AchievementManager.Setup();
        if (MetricsManager.UseTcpLogger)
        {
            // 8125 is the conventional statsd port, paired with the StatsdServer setting.
            realTimeLogger = new RealTimeAsyncTcpLogger(8125, AdventureSettings.StatsdServer);
        }
        CustomLogger = new RealTimeAdjust();
        // Clearing before scheduling means each launch replaces the 7-day reminder, pushing it
        // back to seven days from now.
        LocalPushWrapper.ClearAllOfType(NoticeType.COME_BACK_7_DAYS);
        LocalPushWrapper.ScheduleNotice(NoticeType.COME_BACK_7_DAYS, DateTime.Now.AddDays(7), LocalizationManager.GetFormattedString("push_seven_days"), string.Empty);
    }


    /// <summary>
    /// Fire-and-forget request with no response callback.
    /// </summary>
    public void SendDisconnectFacebookUser()
    {
        Hashtable FBDisconnectData = new Hashtable(2);
        FBDisconnectData.Add("Token", AuthToken);
        FBDisconnectData.Add("UniqueId", PlayerPrefs.GetString("MobileId", string.Empty));
        var getReq = new HTTP.Request("POST", Endpoint + "User/DisconnectFacebookMobileUser/", FBDisconnectData)
        {
            maximumRetryCount = 2
        };
        getReq.Send();
    }

    private void sendPushTokenToServer()
    {
    }

    /// <summary>
    /// For a new player (CurrentLevel 0 or less), it sets world 1 level 1 and calls launchGame at
    /// once instead of waiting for the countdown. launchGame calls back in here, fires PreLoadStart
    /// again, and stops at the startedPreloading guard.
    /// </summary>
    private void startPreloading()
    {

        if (PreLoadStart != null)
        {
            PreLoadStart();
        }

        // In the editor, nothing is preloaded outside the load screen.
        if (Application.isEditor && Application.loadedLevelName != LoadScreenName)
        {
            return;
        }

        if (startedPreloading)
        {
            return;
        }

        if (user.CurrentLevel <= 0)
        {
            UserPrefs.SetInt("LastPlayedWorld", 1);
            UserPrefs.SetInt("LastPlayedLevel", 1);
            startedPreloading = true;
            StartCoroutine(preload());
            launchGame();
        }
        else
        {
            startedPreloading = true;
            StartCoroutine(preload());
        }
    }

    /// <summary>
    /// True only while an issue still exists and a fix attempt is inside its 15-second window.
    /// </summary>
    public bool IsFixAuthenticationIssueInProgress()
    {
        return HasAuthenticationIssues() && fixInProgress;
    }

    /// <summary>
    /// Checks the stages in order: auth, user info, level sync, Facebook login when enabled,
    /// Facebook friends list, then backend friends info.
    /// </summary>
    public bool HasAuthenticationIssues()
    {
        if (!IsAuthenticated || !IsUserInfoLoaded || !LevelService.IsSynced() || (Account.Instance.Facebook.IsEnabled && !FB.IsLoggedIn) || (FB.IsLoggedIn && !FacebookWrapper.IsFriendsLoaded) || (FB.IsLoggedIn && FacebookWrapper.IsFriendsLoaded && !IsFriendsInfoLoaded))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Repairs the earliest failing stage: auth first, then user info. Level sync and friends can
    /// both be restarted in one call. Each branch that starts work sets fixInProgress, so repeat
    /// calls within 15 seconds do nothing.
    /// </summary>
    public void FixAuthenticationIssue()
    {
        if (fixInProgress)
        {
            return;
        }

        if (!IsAuthenticated)
        {
            // Drops a pending request reference so that AuthenticateUser does not reject the new
            // attempt with the error popup.
            if (authReq != null && !authReq.isDone)
            {
                authReq = null;
            }
            // Facebook is enabled but logged out, so the SDK is re-initialised and given up to 5
            // seconds to log in.
            if (Account.Instance.Facebook.IsEnabled && !FB.IsLoggedIn)
            {
                FacebookWrapper.Init();
                StartCoroutine(RunFacebookLoginSuccess());
            }
            else
            {
                AuthenticateUser(OnUserAuthenticated, OnUserInfoLoadedAtStart);
            }

            fixInProgress = true;
            StartCoroutine(FixAuthenticationIssueProgress());
            return;
        }

        if (!IsUserInfoLoaded)
        {
            fixInProgress = true;
            StartCoroutine(FixAuthenticationIssueProgress());
            RefreshUserInfo();
            return;
        }

        bool fixed2 = false;

        if (!LevelService.IsSynced())
        {
            LevelService.GetServerContent();
            fixed2 = true;
        }
        if (FB.IsLoggedIn && !FacebookWrapper.IsFriendsLoaded)
        {
            FacebookWrapper.LoadFriends();
            fixed2 = true;
        }
        else if (FB.IsLoggedIn && FacebookWrapper.IsFriendsLoaded && !IsFriendsInfoLoaded)
        {
            LoadFriendsInfo();
            fixed2 = true;
        }

        if (fixed2)
        {
            fixInProgress = true;
            StartCoroutine(FixAuthenticationIssueProgress());
        }
    }

    IEnumerator RunFacebookLoginSuccess()
    {
        // Counts frame time down from 5 seconds. ForceInitComplete runs whether or not the login
        // arrived.
        float timeout = 5;
        while (!FB.IsLoggedIn && timeout > 0)
        {
            timeout -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        FacebookWrapper.ForceInitComplete();
    }

    IEnumerator FixAuthenticationIssueProgress()
    {
        yield return new WaitForSeconds(15);
        fixInProgress = false;
    }
	public bool IsUserInfoLoaded = false;

    /// <summary>
    /// Starts a 15-second fix cooldown, refuses to run while a previous auth request is pending,
    /// clears the auth state, then posts to one of three endpoints depending on platform and
    /// Facebook login.
    /// </summary>
    public void AuthenticateUser(EventHandler<UserAuthenticatedEventArgs> onUserAuthenticatedEventHandler, EventHandler onUserInfoLoadedEventHandler)
    {
        fixInProgress = true;
        StartCoroutine(FixAuthenticationIssueProgress());
        if (authReq != null && !authReq.isDone)
        {
            OpenErrorPopup("A = " + (AuthToken));
            return;
        }

        // Clearing these first makes HasAuthenticationIssues report a problem while the request is
        // in flight.
        AuthToken = string.Empty;
        IsAuthenticated = false;
        IsUserInfoLoaded = false;
        
        // The device id is a GUID generated once and kept in PlayerPrefs. It identifies this
        // device to the mobile endpoints.
        if (!PlayerPrefs.HasKey("MobileId"))
        {
            PlayerPrefs.SetString("MobileId", Guid.NewGuid().ToString());
        }

        // Mobile builds and the editor send the device id, plus the Facebook id and access token
        // when logged in. The web player sends the Facebook id in place of the device id.
        if (!Application.isWebPlayer || Application.isEditor)
        {
            if(FB.IsLoggedIn){
                Hashtable FBLoginData = new Hashtable(3);
                FBLoginData.Add("UniqueId", PlayerPrefs.GetString("MobileId", string.Empty));
                FBLoginData.Add("FacebookId", FB.UserId);
                FBLoginData.Add("AccessToken", FB.AccessToken);
				authReq = new HTTP.Request("POST", Endpoint +"User/AuthenticateFacebookMobileUser/", FBLoginData)
                {
                    maximumRetryCount = 2
                };
            }else{
                Hashtable FBLoginData = new Hashtable(1);
                FBLoginData.Add("UniqueId", PlayerPrefs.GetString("MobileId", string.Empty));
				authReq = new HTTP.Request("POST", Endpoint +"User/AuthenticateMobileUser/", FBLoginData)
                {
                    maximumRetryCount = 2
                };
            }
        }
        else
        {
            Hashtable FBLoginData = new Hashtable(2);
            FBLoginData.Add("UniqueId", FB.UserId);
            FBLoginData.Add("AccessToken", FB.AccessToken);

			authReq = new HTTP.Request("POST", Endpoint +"User/AuthenticateFacebookUser/", FBLoginData)
            {
                maximumRetryCount = 2
            };
        }

        UserAuthenticated = onUserAuthenticatedEventHandler;
        UserInfoLoaded = onUserInfoLoadedEventHandler;
        authReq.Send(OnUserAuthenticated, 8000);
    }

    void OpenErrorPopup(string debugprefix)
    {
        GameObject connectionInfoGO = (GameObject)(Instantiate(Resources.Load("popups/ConnectionInfoCanvas")));
        ConnectionInfo connectionInfo = connectionInfoGO.GetComponent<ConnectionInfo>();
        connectionInfo.Show(ConnectionType.NotConnected);
    }

    /// <summary>
    /// HTTP callback for authReq; the two-argument OnUserAuthenticated below is the event-handler
    /// overload. On failure, the popup appears only once the startup handler has already run.
    /// </summary>
    void OnUserAuthenticated(HTTP.Request request)
    {
        if (request.response == null || request.response.status != 200)
        {
            if (hasAuthenticatedAtStart)
            {
                OpenErrorPopup("B = " + (request.response == null));
            }
            if (UserAuthenticated != null)
            {
                UserAuthenticated(this, new UserAuthenticatedEventArgs());
            }
        }
        else
        {
            JSONObject jsonObj = new JSONObject(request.response.Text);
            // On success, stores the token, rebuilds TokenJSON and reads the optional lives flag.
            // It then marks the player authenticated, requests full user info and syncs stats.
            AuthToken = jsonObj["Token"].str;
            if (FB.IsLoggedIn)
            {
                user.FacebookId = FB.UserId;
            }
            TokenJSON = new Hashtable(1);
            TokenJSON.Add("Token", AuthToken);

            if (jsonObj["ShouldRefreshLives"] != null)
            {
                bool b = Convert.ToBoolean(jsonObj["ShouldRefreshLives"].str);
                syncLives = b;
            }

            IsAuthenticated = true;
            RefreshUserInfo();
            LateUploadManager.SyncStats();

            if (UserAuthenticated != null)
            {
                // A 200 response still counts as failed if its body is empty or contains
                // "exception" in any letter case.
                bool authSuccess = !(request.response == null || string.IsNullOrEmpty(request.response.Text) || request.response.Text.ToLower().Contains("exception"));
                UserAuthenticated(this, new UserAuthenticatedEventArgs() { Success = authSuccess });
            }
        }
			
    }

    /// <summary>
    /// Returns null when not authenticated. Otherwise it returns the sent request, whose callback
    /// is chosen by fullRefresh.
    /// </summary>
    public HTTP.Request RefreshUserInfo(bool fullRefresh = true)
    {
        if (!IsAuthenticated)
        {
            return null;
        }
        var getReq = new HTTP.Request("POST",Endpoint + "User/GetUserInfo/",TokenJSON)
        {
            maximumRetryCount = 2
        };
        if (fullRefresh)
        {
            getReq.Send(userInfoLoaded, 15000);
        }
        else
        {
            getReq.Send(userInfoRefreshLoaded, 15000);
        }

        return getReq;
    }

    /// <summary>
    /// Lighter callback: it fills user info and raises the loaded notifications but never starts
    /// preloading or registers for push.
    /// </summary>
    void userInfoRefreshLoaded(HTTP.Request request)
    {
        if (request.response == null || request.response.status != 200)
        {
            OpenErrorPopup("C = " + (request.response == null));
            return;
        }
        else
        {
            JSONObject jsonObj = new JSONObject(request.response.Text);
            FillUserInfo(jsonObj);
            IsUserInfoLoaded = true;

            if (UserInfoLoadingDone != null)
            {
                UserInfoLoadingDone();
            }

            if (UserInfoLoaded != null)
            {
                UserInfoLoaded(this, new EventArgs());
            }
        }
    }

    /// <summary>
    /// The first success in an auth flow starts preloading and registers for push when no Android
    /// token is stored. A failure returns early, leaving IsUserInfoLoaded false, so
    /// HasAuthenticationIssues stays true.
    /// </summary>
    void userInfoLoaded(HTTP.Request request)
    {
        if (request.response == null || request.response.status != 200)
        {
            OpenErrorPopup("D = " + (request.response == null));
            return;
        }
        else
        {
            JSONObject jsonObj = new JSONObject(request.response.Text);
            FillUserInfo(jsonObj);

            if (!firstRun)
            {
                firstRun = true;
                startPreloading();
                GCM gcm = GetComponent<GCM>();
                if (string.IsNullOrEmpty(user.AndroidPushToken) && gcm != null)
                {
                    gcm.Register();
                }
            }
        }
        IsUserInfoLoaded = true;
        
        if (UserInfoLoadingDone != null)
        {
            UserInfoLoadingDone();
        }
        if (UserInfoLoaded != null)
        {
            UserInfoLoaded(this, new EventArgs());
        }
    }

    /// <summary>
    /// Offline or failed-auth path. It treats local prefs as the user info, shows 50% backend
    /// progress and launches straight away.
    /// </summary>
    void forceStartWithoutAuthentication()
    {
        IsUserInfoLoaded = true;

        startPreloading();
        backendLoadingPercent = 50;
        instance.user.FillFromUserPrefs();
        preloadTimeout = MAX_TIME_TO_LOAD;
        hasLoadedLevels = true;
        launchGame();
    }

    public void RefreshBoosts(string s)
    {
    }

    /// <summary>
    /// String-argument overload that ignores its argument and performs a light refresh.
    /// </summary>
    public void RefreshUserInfo(string s)
    {
        RefreshUserInfo(false);
    }

    /// <summary>
    /// Keeps the higher of the server level and the stored level. For example, server 12 with
    /// stored 15 sets the user to 15, while server 18 with stored 15 stores 18.
    /// </summary>
    public void FillUserInfo (JSONObject json)
	{
        if (Instance.user == null)
        {
            return;
        }
		Instance.user.FillFromJSON(json);

        if (Instance.user.CurrentLevel > UserPrefs.GetInt("CurrentLevel", 0))
        {
            UserPrefs.SetInt("CurrentLevel", Instance.user.CurrentLevel);
        }
        else
        {
            Instance.user.CurrentLevel = UserPrefs.GetInt("CurrentLevel", 0);
        }
        AchievementManager.UnlockLevelAchivements(false);
        AchievementManager.UnlockBossAchivements(false);
        MetricsManager.RetentionGameStart();
		
	}

    /// <summary>
    /// Linear search returning the first friend with this id, or null.
    /// </summary>
    public UserDetails GetFriendByUserId(long userId){
        foreach (var item in Friends)
        {
            if (item.UserId == userId)
            {
                return item;
            }
        }

        return null;
    }

    public void SetUsername(string name)
    {
        if (user != null)
        {
            user.Name = name;
        }
    }
    private bool IsFriendsInfoLoaded = false;

    public void FriendUserInfoLoaded (HTTP.Request request)
	{
        // Progress advances on every response, including failures.
        backendLoadingPercent += percentPerBackendRequest;
        if (request.response != null)
        {
            JSONObject jsonObj = new JSONObject(request.response.Text);

			// A response without "Friends" changes nothing, so OnFriendsInfoLoaded is not called
			// and IsFriendsInfoLoaded stays false.
			if(jsonObj["Friends"] != null){
				Friends.Clear();

				foreach (JSONObject json in jsonObj["Friends"].list ) {
					UserDetails userDetails = new UserDetails();

					if (json["LevelNumber"] != null)
					{
						userDetails.CurrentLevel = (int)json["LevelNumber"].n;
					}

                    if (json["FlowerDust"] != null)
					{
                        userDetails.SecondaryCurrency = (int)json["FlowerDust"].n;
					}
					
					if (json["FacebookId"] != null)
					{
						userDetails.FacebookId = json["FacebookId"].str;
					}

                    if (json["UserId"] != null)
                    {
                        userDetails.UserId = (long)json["UserId"].n;
                    }
                    
                    if (json["AvatarTexture"] != null)
					{
						userDetails.AvatarTexture = (int)json["AvatarTexture"].n;
					}

                    if (json["AvatarHead"] != null)
					{
						userDetails.AvatarHead = (int)json["AvatarHead"].n;
					}

                    if (json["AvatarBody"] != null)
					{
						userDetails.AvatarBody = (int)json["AvatarBody"].n;
					}

                    if (json["AvatarExtra"] != null)
					{
						userDetails.AvatarExtra = (int)json["AvatarExtra"].n;
					}

                    if (FacebookWrapper.IsFacebookConnected)
                    {
                        userDetails.Name = FacebookWrapper.Friends[userDetails.FacebookId];
					    // The image URL template has its "#fbid" placeholder replaced with the
					    // friend's id.
					    userDetails.UserImage = FacebookWrapper.FacebookImageURL.Replace("#fbid", userDetails.FacebookId);
                    }

					Friends.Add(userDetails);
				}
				
				// More playing friends than the stored "PlayingFriends" count triggers a full
				// user-info refresh.
				if (Friends.Count > UserPrefs.GetInt("PlayingFriends", 0))
				{
					RefreshUserInfo(true);
				}

                OnFriendsInfoLoaded();
            }
        }
        else
        {
            // A missing response is written to the host page's console through ExternalCall.
            Application.ExternalCall("console.log", "load friendsdata FAILED" + request.response);
        }
    }

    /// <summary>
    /// Requests server content only when the user's level is past what was last loaded. For
    /// example, level 20 against 15 fetches; otherwise hasLoadedLevels stays false and Update waits
    /// for the countdown.
    /// </summary>
    public void ContinueLoadLevels()
    {
        if (user.CurrentLevel > LevelService.LastLoadedLevelsAt)
        {
            preloadTimeout = MAX_TIME_TO_LOAD;
            hasLoadedLevels = true;
            LevelService.GetServerContent();
        }
    }

	/// <summary>
	/// The first instance wins and survives scene loads; any later one destroys its own GameObject.
	/// </summary>
	private bool SetupSingleton () {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return false;
		}
		instance = this;
		DontDestroyOnLoad (gameObject);


		return true;
	}

    private void FixedUpdate()
    {

    }

    /// <summary>
    /// Until preloadingDone is set, it launches once levels have loaded and LevelService is idle,
    /// or else counts down preloadTimeout. In both cases an unauthenticated player takes the forced
    /// path.
    /// </summary>
    private void Update ()
    {
        facebookProfileImageLoader.Update();
        if(preloadingDone){
            return;
        }
        if (hasLoadedLevels && !LevelService.Loading)
        {
            if (!IsAuthenticated)
            {
                forceStartWithoutAuthentication();
            }
            else
            {
                launchGame();
            }
        }
        else
        {
            preloadTimeout-=Time.deltaTime;
            if (preloadTimeout <= 0)
            {
                if (!IsAuthenticated)
                {
                    forceStartWithoutAuthentication();
                }
                else
                {
                    launchGame();
                }
                if (PreLoadDone != null)
                {
                    PreLoadDone();
                }
            }
        }
    }

    /// <summary>
    /// Setting preloadingDone stops Update's checks and lets the preload coroutine continue.
    /// </summary>
    void launchGame()
    {
        startPreloading();
        preloadingDone = true;
    }

    /// <summary>
    /// Waits frame by frame for launchGame, reports 100% and lets one more frame pass, then loads
    /// sceneToLoad.
    /// </summary>
    IEnumerator preload()
    {
        while (!preloadingDone)
        {
            yield return null;
        }
        
        asyncLoadingPercent = 100;
        yield return null;

        if (PreLoadDone != null)
        {
            PreLoadDone();
        }
        AsyncLevelLoader.Instance.LoadLevel(sceneToLoad);
    }

    private void OnLevelWasLoaded(int level)
    {
        // Leaving the load screen re-arms authenticateAtStart.
        if (Application.loadedLevelName != LoadScreenName)
        {
            authFlowStarted = false;
        }
    }



    public bool TryLoadFriendImage(FacebookProfileImage image)
    {
        return facebookProfileImageLoader.TryLoadImage(image);
    }
    #endregion

    #region Facebook Events

    private void OnFacebookLoginSuccess()
    {
        Account.Instance.Facebook.SetEnabled();
        // Cleared so that Update cannot launch on levels loaded before the new login.
        hasLoadedLevels = false;
        AuthenticateUser(OnUserAuthenticated, OnUserInfoLoadedAtStart);
    }

    private void OnFacebookLoginCanceled()
    {
        // The SDK may already report a login despite the cancel, so that case is handled as a
        // success.
        if(FB.IsLoggedIn){
            OnFacebookLoginSuccess();
            return;
        }
        if (Application.loadedLevelName == LoadScreenName)
        {
            authenticateAtStart();
        }
    }

    private void OnFacebookLoginFailed()
    {
        if (Application.loadedLevelName == LoadScreenName)
        {
            authenticateAtStart();
        }
        else
        {
            GameObject connectionInfoGO = (GameObject)(Instantiate(Resources.Load("popups/ConnectionInfoCanvas")));
            ConnectionInfo connectionInfo = connectionInfoGO.GetComponent<ConnectionInfo>();
            connectionInfo.Show(ConnectionType.NotConnected);
        }
    }

    private void OnFacebookConnectSuccess()
    {
        facebookLoginRetries = 0;
        Account.Instance.Facebook.SetEnabled();
        if (Application.loadedLevelName == LoadScreenName)
        {
            authenticateAtStart();
        }
        else
        {
            hasLoadedLevels = false;
            AuthenticateUser(OnUserAuthenticated, OnUserInfoLoadedAtStart);
        }
    }

    private void OnFacebookConnectFailed()
    {
        // For a player connected before, the first failure while online retries once without
        // publish permission. Later failures show the connection popup outside the load screen.
        // Every other case falls back to authenticateAtStart.
        if (UserPrefs.GetInt("fbConnected") == 1 && facebookLoginRetries == 0 && Application.internetReachability != NetworkReachability.NotReachable)
        {
            FacebookWrapper.FacebookConnectWithoutPublishPermission();
            facebookLoginRetries++;
        }
        else if (UserPrefs.GetInt("fbConnected") == 1 && Application.loadedLevelName != LoadScreenName)
        {
            GameObject connectionInfoGO = (GameObject)(Instantiate(Resources.Load("popups/ConnectionInfoCanvas")));
            ConnectionInfo connectionInfo = connectionInfoGO.GetComponent<ConnectionInfo>();
            connectionInfo.Show(ConnectionType.NotConnected);
            authenticateAtStart();
        }
        else
        {
            authenticateAtStart();
        }
    }

    /// <summary>
    /// Once the Facebook friends list arrives, backend friends info and non-installed friends are
    /// requested.
    /// </summary>
    private void OnFacebookFriendsLoaded()
    {
        LoadFriendsInfo();
        FacebookWrapper.LoadNonInstalledFriends();
    }

    /// <summary>
    /// Runs once per load-screen visit and never while an auth request is pending. It resets all
    /// loading progress and gives an 11-second countdown. With no network, it starts offline
    /// straight away.
    /// </summary>
    private void authenticateAtStart()
    {
        if (authFlowStarted)
        {
            return;
        }
        if (authReq != null && !authReq.isDone)
        {
            return;
        }

        authFlowStarted = true;
        startedPreloading = false;
        preloadTimeout = 11f;
        asyncLoadingPercent = 0;
        backendLoadingPercent = 0;
        hasLoadedLevels = false;
        preloadingDone = false;
        firstRun = false;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            forceStartWithoutAuthentication();
        }
        else
        {
            AuthenticateUser(OnUserAuthenticatedAtStart, OnUserInfoLoadedAtStart);
        }
    }
    /// <summary>
    /// Once true, later auth failures show the error popup.
    /// </summary>
    private bool hasAuthenticatedAtStart;

    /// <summary>
    /// Ignored if levels already loaded. A failure forces an offline start. A success adds one
    /// backend step, resets the countdown and starts the Facebook friends flow.
    /// </summary>
    private void OnUserAuthenticatedAtStart(object sender, UserAuthenticatedEventArgs e)
    {
        hasAuthenticatedAtStart = true;
        if (hasLoadedLevels)
        {
            return;
        }

        if (!e.Success)
        {
            forceStartWithoutAuthentication();
            return;
        }

        backendLoadingPercent += percentPerBackendRequest;
        preloadTimeout = 11f;
        if (FacebookWrapper.IsFacebookConnected)
        {
            FacebookWrapper.RunFacebookLoggedIn(true);
            FacebookWrapper.LoadFriends();
        }
    }

    /// <summary>
    /// Same as the startup handler but without progress or countdown changes.
    /// </summary>
    private void OnUserAuthenticated(object sender, UserAuthenticatedEventArgs e)
    {
        if (!e.Success)
        {
            forceStartWithoutAuthentication();
            return;
        }

        if (FacebookWrapper.IsFacebookConnected)
        {
            FacebookWrapper.RunFacebookLoggedIn(true);
            FacebookWrapper.LoadFriends();
        }
    }

    /// <summary>
    /// Extends the countdown to 11 seconds and continues level loading.
    /// </summary>
    private void OnUserInfoLoadedAtStart(object sender, EventArgs e)
    {
        preloadTimeout = 11f;
        Instance.ContinueLoadLevels();
    }

    /// <summary>
    /// Places friends on level positions, fetches gifts and requests, then marks friends info
    /// loaded before loading friends' highscores.
    /// </summary>
    private void OnFriendsInfoLoaded()
    {
        FacebookWrapper.FillFriendsOnLevelPositions();
        GiftManager.GetPendingGifts();
        IngameRequestManager.GetPendingRequests();
        IsFriendsInfoLoaded = true;
        LevelService.FirstTimeLoadFriendsHighscore();
        if (FriendInfoLoadingDone != null)
        {
            FriendInfoLoadingDone();
        }
    }

    private void LoadFriendsInfo()
    {
        // Cleared first so HasAuthenticationIssues reports friends info as pending until the
        // response arrives.
        IsFriendsInfoLoaded = false;
        ArrayList FriendsId = new ArrayList();
        // The keys of FacebookWrapper.Friends are sent as the friend ids.
        foreach (KeyValuePair<string, string> item in FacebookWrapper.Friends)
        {
            FriendsId.Add(item.Key);
        }
        Hashtable FriendsData = new Hashtable(2);
        FriendsData.Add("Token", Instance.AuthToken);
        FriendsData.Add("FriendsId", FriendsId);
		var getReq = new HTTP.Request("POST", Endpoint + "Social/GetFriendsInfoFacebook/", FriendsData)
        {
            maximumRetryCount = 2
        };
        getReq.Send(Instance.FriendUserInfoLoaded, 15000);
    }

    #endregion

    #region Unirate events

    private void OnUniratePrompedForRating()
    {
        Instantiate(GameLibrary.Instance.Popups["RateUsPanel"]);
    }

    #endregion

    #region Purchases
    public void ScheduleRestoreTransaction(string itemId, string transactionId, string receiptData)
    {
        StartCoroutine(RestoreTransaction(itemId, transactionId, receiptData));
    }

    /// <summary>
    /// Polls every half second and sends the restore only once authenticated. It keeps waiting for
    /// as long as authentication does not happen.
    /// </summary>
    IEnumerator RestoreTransaction(string itemId, string transactionId, string receiptData)
    {
        while (!IsAuthenticated)
        {
            yield return new WaitForSeconds(0.5f);
        }
        ShopManager.store.PurchaseCoins(itemId, transactionId, receiptData);
    }
    #endregion

    public void OpenInvalidTokenPopup()
    {
        GameObject connectionInfoGO = (GameObject)(Instantiate(Resources.Load("popups/ConnectionInfoCanvas")));
        ConnectionInfo connectionInfo = connectionInfoGO.GetComponent<ConnectionInfo>();
        connectionInfo.Show(ConnectionType.InvalidToken);
    }

}

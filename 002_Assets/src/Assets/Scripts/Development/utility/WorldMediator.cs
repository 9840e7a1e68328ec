/*
 * Lazily created singleton coordinating world-map load events. When the user info reloads with a
 * changed level, it reloads WorldScene. When WorldLoaded fires, it syncs boosters, gifting and the
 * secondary mechanic. It then runs ShowPopup, which checks possible popups in a fixed priority
 * order, and most branches end the coroutine once one is shown. The decisions read
 * WorldMapProperites flags, UserPrefs and PlayerPrefs markers, and account state. Several checks
 * block popups while another popup is open or the avatar is animating.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Api.Gifting;
using Assets.CandyBoost;
using Facebook;
using SimpleJSON;
using Assets.Account;
using Boosters = Assets.CandyBoost.Boosters;
using Boost = Assets.CandyBoost.Boost;

public class WorldMediator : MonoBehaviour
{
    /// <summary>
    /// Used as levels per world: GetWorldForLevel(13) = ceil(13 / 12) = 2, and level 12 gives 1.
    /// </summary>
    private const int worldsPerLevel = 12;
    
    public delegate void WorldEventDelegate();

    private static WorldMediator instance;
    /// <summary>
    /// Boss level numbers. WorldCandyKingAvatar sorts this list in place and reads it.
    /// </summary>
    public List<int> BossLevels = new List<int>();

    public static WorldMediator Instance
    {
        get
        {
            // Unity's bool conversion treats a destroyed object as missing, so a fresh GameObject
            // is created in that case too.
            if (!instance)
            {
                instance = new GameObject("WorldMediator").AddComponent<WorldMediator>();
            }
            return instance;
        }
    }

    public WorldEventDelegate WorldLoaded { get; set; }
    public bool WorldScrollLocked;
    public bool IsLoaded;
    private int currentWorldMapLevelProgress;

    void Awake()
    {
		WorldLoaded += OnWorldLoaded;
        AdventureFrameworkGrandWizard.Instance.UserInfoLoadingDone += OnUserInfoLoaded;
        // Records the level at scene start, so OnUserInfoLoaded can detect a level change reported
        // by the server.
        currentWorldMapLevelProgress = Account.Instance.User.CurrentLevel;
        BridgeHelper.ClearData();
    }

    void OnUserInfoLoaded()
    {
	    if (Account.Instance.User.CurrentLevel != currentWorldMapLevelProgress)
	    {
		    WorldMapProperites.ShouldLoadNextLevel = false;
		    WorldMapProperites.LastPlayedLevel = -1;
		    // A different level means the map is stale. Both the queued level load and the last
		    // played level are dropped before WorldScene is reloaded.
		    AsyncLevelLoader.Instance.LoadLevel("WorldScene");
	    }
	    else
	    {
		    Account.Instance.Gifting.Refresh();
		    SecondaryMechanicManager.Instance.Sync();
	    }
    }

    public static int GetCurrentWorld()
    {
        return Mathf.CeilToInt(Account.Instance.User.CurrentLevel / (float)worldsPerLevel);
    }

    public static int GetWorldForLevel(int level)
    {
        return Mathf.CeilToInt(level / (float)worldsPerLevel);
    }
    
    void OnWorldLoaded()
    {
        IsLoaded = true;
        LateUploadManager.SyncBoosts();
        Account.Instance.User.RefreshBoosters();
        Account.Instance.Gifting.Refresh();
        StartCoroutine(ShowPopup());
        SecondaryMechanicManager.Instance.Sync();
    }
    
    /// <summary>
    /// The popups are checked in this order: pending action, secondary tutorial, new booster, buy
    /// gems, queued level load, gem seed, new friends, daily bonus, invite friends, Facebook promo.
    /// </summary>
    IEnumerator ShowPopup()
    {
        if (WorldMapProperites.OnWorldLoadedAction != null)
        {
            WorldMapProperites.OnWorldLoadedAction();
            // The action is cleared after running so that it fires only once.
            WorldMapProperites.OnWorldLoadedAction = null;
        }
        
        // Shown only at level 14, right after progressing, if not shown before and not hidden for
        // this session.
        var showSecondaryTutorial = !SecondaryMechanicTutorial.HideUntilNextSession && Account.Instance.User.CurrentLevel == 14 && 
                                                             UserPrefs.GetInt("SecondaryMechanicTutorialHasShown", 0) == 0 && WorldMapProperites.DidLevelProgress;
        if (showSecondaryTutorial)
        {
            if (!WorldMapProperites.AnimateAvatar)
            {
                yield return new WaitForSeconds(0.25f);
                TutorialManager.Instance.ShowSecondaryMechanicTutorial();
            }
            // The coroutine ends here even when the avatar is animating and the tutorial was not
            // shown, so no other popup appears on this load.
            yield break;
        }

		var showNewUnlockedBoosterPopup = CBBoostManager.Instance.NewBoosterUnlocked() != IngameBoosts.None && WorldMapProperites.DidLevelProgress;
        if (showNewUnlockedBoosterPopup)
        {
            // The stored level stops a second grant. The popup and the three boosts are given only
            // when the stored level is below the current one.
            if (UserPrefs.GetInt("NewBoosterUnlocked", 0) < Account.Instance.User.CurrentLevel && !showSecondaryTutorial)
            {
                var boost = CBBoostManager.Instance.NewBoosterUnlocked();
                var obj = (GameObject)Instantiate(Resources.Load("popups/NewBoosterUnlockedCanvas"));
                var script = obj.GetComponent<BoosterUnlocked>();
                script.Show(boost);
                Account.Instance.User.AddBoost(boost.Id(), amount:3);
            }
            UserPrefs.SetInt("NewBoosterUnlocked", Account.Instance.User.CurrentLevel);
            UserPrefs.Save();
        }
        // Shown on levels that are multiples of 15 (15, 30, …), once per such level, and only when
        // online, not authenticated and the hiddenTreasureTrigger marker is 0.
        var showBuyGemsPopup = Account.Instance.User.CurrentLevel % 15 == 0 && !bool.Parse(UserPrefs.GetString("HasBoughtGems", "false"))
            && UserPrefs.GetInt("HasShownBuyGemsPopupOnLevel", 0) != Account.Instance.User.CurrentLevel &&
            Application.internetReachability != NetworkReachability.NotReachable
            && !AdventureFrameworkGrandWizard.Instance.IsAuthenticated && PlayerPrefs.GetInt("hiddenTreasureTrigger", 0) == 0;
        GameObject buyCoinsPopupObj = null;
        if (showBuyGemsPopup)
        {
            if (showNewUnlockedBoosterPopup)
            {
                var boosterUnLocked = FindObjectOfType<BoosterUnlocked>();
                while (boosterUnLocked != null)
                {
                    yield return null;
                }
            }
            buyCoinsPopupObj = WorldMapUI.Instance.ShowBuyCoinsPopup();
            UserPrefs.SetInt("HasShownBuyGemsPopupOnLevel", Account.Instance.User.CurrentLevel);
            UserPrefs.Save();
        }
        
        var shouldLoadLevel = WorldMapProperites.ShouldLoadNextLevel || WorldMapProperites.ShouldLoadSameLevel;
        if (shouldLoadLevel)
        {
            // For example, LastPlayedLevel 144 with ShouldLoadNextLevel gives 145, which exceeds
            // MaxLevels and stops. LastPlayedLevel is reset first so that it cannot be used again.
            var levelToLoad = WorldMapProperites.ShouldLoadNextLevel ? WorldMapProperites.LastPlayedLevel + 1 : WorldMapProperites.LastPlayedLevel;
            WorldMapProperites.LastPlayedLevel = -1;
            if (levelToLoad > WorldMapProperites.MaxLevels)
            {
                yield break;
            }

            if (showNewUnlockedBoosterPopup)
            {
                var boosterUnLocked = FindObjectOfType<BoosterUnlocked>();
                while (boosterUnLocked != null)
                {
                    yield return null;
                }
            }

			if (showBuyGemsPopup)
			{
				while (buyCoinsPopupObj != null)
				{
					yield return null;
				}
			}

		    // Without lives the out-of-lives UI opens for the target level instead of the
		    // pre-level UI.
		    if (Account.Instance.User.Lives <= 0)
		    {
				WorldMapUI.Instance.OutOfLivesUI.Show(levelToLoad);
				yield break;
		    }

		    while (WorldMapProperites.ShowPlayerStarProgress)
			yield return null;

			// Waits two end-of-frame points before opening the pre-level UI.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			    WorldMapUI.Instance.PreLevelUI.Show(levelToLoad);

		    yield break;
        }

        // Either of these popups blocks every lower-priority popup on this load.
        if (showNewUnlockedBoosterPopup || showBuyGemsPopup)
        {
            yield break;
        }

        bool showIntroductionToTheGame = false;
        if (showIntroductionToTheGame)
        {
			WorldMapProperites.WaitToShowColoredButtonUntilAvatarIsInPlace = true;
	        TutorialManager.Instance.IntroductionToGameTutorialIsPlaying = true;
            yield break;
        }
        bool ShowFirstGemSeed = !HaveGottenSeed() && !UIGemSeed.HideUntilNextSession && !CBPopupStack.Instance.IsPopupOpen && !WorldMapProperites.AnimateAvatar &&
                                 Account.Instance.User.CurrentLevel > 5 && !showBuyGemsPopup;

        if (ShowFirstGemSeed)
        {
            WorldMapUI.Instance.ShowFirstGemSeedPopup();
            // Unlike most branches, this one only waits one frame and then continues checking.
            yield return null;
        }

		bool showNewFriendsPopup = HaveMorePlayingFriends() && Account.Instance.Facebook.IsConnected
                                   && Account.Instance.Facebook.FriendsLoaded &&
                                   !CBPopupStack.Instance.IsPopupOpen && !WorldMapProperites.AnimateAvatar && !showBuyGemsPopup && Account.Instance.User.CurrentLevel > 1 && PlayerPrefs.GetInt("hiddenTreasureTrigger", 0) == 0;
		if (showNewFriendsPopup)
		{
			WorldMapUI.Instance.ShowNewFriendsPopup();
		    yield return null;
		}

        bool ShowDailyBonus = DailyBonus.ShouldOpen();
        if (ShowDailyBonus)
        {
            // With the hidden-treasure marker unset, the wheel found in the scene opens and the
            // coroutine stops, even if no wheel was found. Otherwise only the icon is shown and
            // checks continue.
            if (PlayerPrefs.GetInt("hiddenTreasureTrigger", 0) == 0)
            {
                var dailyBonusWheel = FindObjectOfType<DailyBonus>();
                if (dailyBonusWheel)
                    dailyBonusWheel.OpenPopup();
                yield break;
            }
            else
            {
                WorldMapUI.Instance.ShowDailyBonusIcon();
            }
        }

        // Requires Facebook to be connected with friends loaded. Also requires that the player has
        // never invited friends or that the invite date has come around again.
        var showInviteFriendsPopup =
            Account.Instance.Facebook.IsConnected && Account.Instance.Facebook.FriendsLoaded &&
            !CBPopupStack.Instance.IsPopupOpen &&
            (!HasInvitedFriends() || isTimeToShowInviteFriends()) &&
            (!WorldMapProperites.JustShownInviteFriends && !WorldMapProperites.AnimateAvatar &&
             Account.Instance.User.CurrentLevel > 1 && !showBuyGemsPopup) && PlayerPrefs.GetInt("hiddenTreasureTrigger", 0) == 0;

        if (showInviteFriendsPopup)
            {
                Instantiate(Resources.Load("popups/InviteFriendsCanvas"));
                yield break;
            }
        var ShowFacebookConnectPromo = !FacebookPromoPopup.HasShown() &&
                                        !FacebookPromoPopup.HideUntilNextSession &&
                                        !Account.Instance.Facebook.IsEnabled &&
                                        !Account.Instance.Facebook.IsConnected &&
                                        !WorldMapProperites.AnimateAvatar &&
                                        Application.internetReachability != NetworkReachability.NotReachable;
        if (ShowFacebookConnectPromo)
        {
            Instantiate(Resources.Load("popups/ConnectToFacebookCanvas"));
            yield break;
        }
    }

    private bool HasInvitedFriends()
    {
        var hasInvited = UserPrefs.GetInt("HasInvitedFriends", 0);
        return hasInvited == 1;
    }

    private bool isTimeToShowInviteFriends()
    {
        var lastDate = DateTime.Parse(PlayerPrefs.GetString("DateShowedInviteFriends", DateTime.UtcNow.ToShortDateString()));
        var expiredDate = lastDate.AddDays(7);
        // True only when today's day-of-year equals that of seven days after the stored date. When
        // nothing is stored, today's date is used.
        return expiredDate.DayOfYear == DateTime.UtcNow.DayOfYear;
    }

    private bool HaveGottenSeed()
    {
        var haveGotten = UserPrefs.GetInt("HaveGottenSeed", 0);
        return haveGotten == 1;
    }

    private bool HaveMorePlayingFriends()
    {

        var isNewFriendsExisting = UserPrefs.GetInt("NewFriends", 0);

        return isNewFriendsExisting != 0;
    }

    void OnDestroy()
    {
        // Skips the unsubscription when the framework instance no longer exists.
        if (AdventureFrameworkGrandWizard.Instance != null)
            AdventureFrameworkGrandWizard.Instance.UserInfoLoadingDone -= OnUserInfoLoaded;
    }
}

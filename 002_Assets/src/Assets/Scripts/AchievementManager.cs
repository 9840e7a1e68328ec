/*
 * Reports game achievements through Unity's Social API after activating the Google Play Games
 * platform, using a table of achievement IDs read from a JSON resource. Setup must run first: it
 * fills the ID table and activates Play Games, and only then may it start a Game Center login,
 * gated by a stored DisableGameCenter flag and a days-played count. A successful login sets that
 * flag to 0 and replays every Unlock method in check-all mode, so thresholds already passed get
 * reported. A failed login while the network is reachable sets the flag to 1. Each Unlock method
 * reads a counter from UserPrefs, compares it with fixed thresholds and sends every hit to
 * AchievementProgress, which drops the report unless the local user is authenticated.
 */
#region
using System;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
#endregion

public class AchievementManager
{
    private static Action<bool> qs;

    /// <summary>
    /// Maps the game's achievement names to platform IDs; fillSettings fills it from JSON and
    /// GetSetting reads it.
    /// </summary>
    static Dictionary<string, string> settings = new Dictionary<string, string>();

    /// <summary>
    /// Rebuilds settings from a JSON resource whose top-level properties become key-value pairs;
    /// debug builds read the DEV variant of the file, so they use a separate set of IDs.
    /// </summary>
    static void fillSettings()
    {
        // Clearing first lets a reload replace the whole table without Add failing on keys that
        // are already present.
        settings.Clear();

        TextAsset tfile;

        if(Debug.isDebugBuild)
            tfile = Resources.Load("JSON/AchievementsGoogleDEV") as TextAsset;
        else
            tfile = Resources.Load("JSON/AchievementsGoogle") as TextAsset;

        // Each top-level property's value is stored as its ToString text.
        JObject jObj = JObject.Parse(tfile.text);

        foreach (var pair in jObj)
        {
            settings.Add(pair.Key,pair.Value.ToString());
        }
    }

    /// <summary>
    /// A missing name triggers one full reload of the table; if the name is still absent, the name
    /// itself is returned, so the report then goes out under the raw name.
    /// </summary>
    public static string GetSetting(string key)
    {
        if (!settings.ContainsKey(key))
            fillSettings();

        if(!settings.ContainsKey(key))
            return key;
        
        return settings[key];
    }

    #region PlayGames plugin
    /// <summary>
    /// Must run before any report: the ID table and the Play Games platform are set up here, and
    /// Activate makes Play Games the Social.Active platform behind Social.localUser and
    /// Social.ReportProgress below.
    /// </summary>
    public static void Setup()
    {
        fillSettings();

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = false;

        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        //Setup Game Center
        if (!UnityEngine.PlayerPrefs.HasKey("DisableGameCenter") && UserPrefs.GetInt("daysPlayed") < 3)
            return;

        // The check above skips login for players with no stored flag and fewer than 3 days
        // played; here a stored value of 1 skips it too, so login only starts with the flag at 0,
        // or with no flag after 3 or more days played.
        if (UnityEngine.PlayerPrefs.GetInt("DisableGameCenter", 0) == 1)
            return;

        // Lets the platform show its own banner when an achievement completes.
        GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);

        loginGameCenter();
    }

    /// <summary>
    /// Persists the opt-out; Setup then skips login on later launches, and AchievementProgress
    /// sends nothing while the user stays unauthenticated.
    /// </summary>
    public static void DisableGameCenter()
    {
        UnityEngine.PlayerPrefs.SetInt("DisableGameCenter", 1);
    }

    public static void AuthenticateGameCenter()
    {
        loginGameCenter();
    }

    /// <summary>
    /// True only after a successful login has written 0; a missing flag, as on a fresh install,
    /// counts as not enabled.
    /// </summary>
    public static bool IsEnabled()
    {
        return UnityEngine.PlayerPrefs.HasKey("DisableGameCenter")
           && UnityEngine.PlayerPrefs.GetInt("DisableGameCenter") == 0;
    }

    /// <summary>
    /// Authentication is asynchronous, and the callback decides the stored flag.
    /// </summary>
    static void loginGameCenter()
    {
        Debug.Log("login game center");
        Social.localUser.Authenticate(success =>
        {
            Debug.Log("game center authenticated");

            // On success the flag is reset to 0 and every achievement already earned is reported
            // again, covering progress made while reports were being dropped for an
            // unauthenticated user.
            if (success)
            {
                PlayerPrefs.SetInt("DisableGameCenter", 0);
                UnlockAllAchivements();
            }
            else if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                // A failure while the network is reachable turns Game Center off; a failure while
                // offline leaves the flag unchanged, so a later launch can try again.
                DisableGameCenter();
            }
        });
    }

    /// <summary>
    /// Progress is a percentage. Below 100 it goes to Play Games' IncrementAchievement with the
    /// floored value as the step count, so 37.8 adds 37 steps; at 100 or more it is reported as
    /// complete through Social.ReportProgress. Every Unlock method passes 100.0 and so takes the
    /// second path.
    /// </summary>
    public static void AchievementProgress(string achievement, double progress)
    {
        // This check and the next both return whenever the user is not authenticated; they differ
        // only in whether the log line is written.
        if (UnityEngine.PlayerPrefs.GetInt("DisableGameCenter", 0) == 1 && !Social.localUser.authenticated)
            return;

        if (!Social.localUser.authenticated)
        {
            Debug.Log("gamecenter user not authenticated");
            return;
        }

        if (progress < 100.0)
        {
            //incremental achivements
            PlayGamesPlatform.Instance.IncrementAchievement(GetSetting(achievement), Mathf.FloorToInt((float)progress), (bool success) =>
            {
                Debug.Log("increment achievement " + achievement+ " "+success);
            });
        }
        else
        {
            Social.ReportProgress(GetSetting(achievement), progress, (bool result) =>
            {
                Debug.Log("reported achievement " + achievement + " "+result);
            });
        }
    }

    /// <summary>
    /// Called after each successful login; each method runs in check-all mode, so every threshold
    /// already reached is reported again on every login.
    /// </summary>
    static void UnlockAllAchivements()
    {
        UnlockLevelAchivements(true);
        UnlockBossAchivements(true);
        UnlockMinionAchivements(true);
        UnlockBridgeAchivements(true);
        UnlockBossStunnedAchivements(true);
        UnlockIngredientsFoundAchivements(true);
        UnlockBoostersBakedAchivements(true);
        UnlockCandiesUnlockedAchivements(true);
        UnlockGiftsSentAchivements(true);
        UnlockFacebookConnectAhivement();
    }

    /// <summary>
    /// In checkAll mode every threshold below the current level is reported; otherwise only the
    /// threshold the level equals exactly, so the report happens at the moment of crossing.
    /// Example: a stored CurrentLevel of 5 gives 6, which is &gt; 5 and == 6, so ClearedLevel5 is
    /// reported in both modes.
    /// </summary>
    public static void UnlockLevelAchivements(bool checkAll)
    {
        // Adding one means each threshold N is matched by a stored value of N.
        int currentLevel = UserPrefs.GetInt("CurrentLevel") + 1;

        if (checkAll)
        {
            if (currentLevel > 5)
            {
                AchievementProgress("ClearedLevel5", 100.0);
            }

            if (currentLevel > 20)
            {
                AchievementProgress("ClearedLevel20", 100.0);
            }

            if (currentLevel > 40)
            {
                AchievementProgress("ClearedLevel40", 100.0);
            }

            if (currentLevel > 80)
            {
                AchievementProgress("ClearedLevel80", 100.0);
            }
        }
        else
        {
            if (currentLevel == 6)
            {
                AchievementProgress("ClearedLevel5", 100.0);
            }

            if (currentLevel == 21)
            {
                AchievementProgress("ClearedLevel20", 100.0);
            }

            if (currentLevel == 41)
            {
                AchievementProgress("ClearedLevel40", 100.0);
            }

            if (currentLevel == 81)
            {
                AchievementProgress("ClearedLevel80", 100.0);
            }
        }
    }

    /// <summary>
    /// Same scheme as the level achievements, for boss levels 12, 24, 40, 48, 60, 69 and 77. A
    /// stored CurrentLevel of 69 gives 70, which reports DefeatedBoss69 in the exact branch and
    /// every boss up to 69 in check-all mode.
    /// </summary>
    public static void UnlockBossAchivements(bool checkAll)
    {
        int currentLevel = UserPrefs.GetInt("CurrentLevel") + 1;

        if (checkAll)
        {
            if (currentLevel > 12)
            {
                AchievementProgress("DefeatedBoss12", 100.0);
            }
            if (currentLevel > 24)
            {
                AchievementProgress("DefeatedBoss24", 100.0);
            }
            if (currentLevel > 40)
            {
                AchievementProgress("DefeatedBoss40", 100.0);
            }
            if (currentLevel > 48)
            {
                AchievementProgress("DefeatedBoss48", 100.0);
            }
            if (currentLevel > 60)
            {
                AchievementProgress("DefeatedBoss60", 100.0);
            }
            if (currentLevel > 69)
            {
                AchievementProgress("DefeatedBoss69", 100.0);
            }
            if (currentLevel > 77)
            {
                AchievementProgress("DefeatedBoss77", 100.0);
            }
        }
        else
        {
            if (currentLevel == 13)
            {
                AchievementProgress("DefeatedBoss12", 100.0);
            }
            if (currentLevel == 25)
            {
                AchievementProgress("DefeatedBoss24", 100.0);
            }
            if (currentLevel == 41)
            {
                AchievementProgress("DefeatedBoss40", 100.0);
            }
            if (currentLevel == 49)
            {
                AchievementProgress("DefeatedBoss48", 100.0);
            }
            if (currentLevel == 61)
            {
                AchievementProgress("DefeatedBoss60", 100.0);
            }
            if (currentLevel == 70)
            {
                AchievementProgress("DefeatedBoss69", 100.0);
            }
            if (currentLevel == 78)
            {
                AchievementProgress("DefeatedBoss77", 100.0);
            }
        }
    }

    /// <summary>
    /// Counter-based, unlike the level methods: check-all uses &gt;= on the raw count, while the
    /// default mode fires only when the count equals a threshold exactly. A count that jumps from 9
    /// to 11 therefore reports nothing here until the next check-all pass.
    /// </summary>
    public static void UnlockMinionAchivements(bool checkAll = false)
    {
        int foughtMinions = UserPrefs.GetInt("FoughtMinions", 0);

        if (checkAll)
        {
            if (foughtMinions >= 10)
            {
                AchievementProgress("FoughtMinions10", 100.0);
            }
            if (foughtMinions >= 30)
            {
                AchievementProgress("FoughtMinions30", 100.0);
            }
            if (foughtMinions >= 60)
            {
                AchievementProgress("FoughtMinions60", 100.0);
            }
        }
        else
        {
            if (foughtMinions == 10)
            {
                AchievementProgress("FoughtMinions10", 100.0);
            }
            if (foughtMinions == 30)
            {
                AchievementProgress("FoughtMinions30", 100.0);
            }
            if (foughtMinions == 60)
            {
                AchievementProgress("FoughtMinions60", 100.0);
            }
        }
    }

    /// <summary>
    /// Bridge thresholds are 20, 40, 80, 120, 160 and 200. With 130 bridges, check-all reports the
    /// first four, while the default mode reports none because 130 matches no threshold.
    /// </summary>
    public static void UnlockBridgeAchivements(bool checkAll = false)
    {
        int bridges = UserPrefs.GetInt("BuiltBridges", 0);

        if (checkAll)
        {
            if (bridges >= 20)
            {
                AchievementProgress("BuiltBridges20", 100.0);
            }
            if (bridges >= 40)
            {
                AchievementProgress("BuiltBridges40", 100.0);
            }
            if (bridges >= 80)
            {
                AchievementProgress("BuiltBridges80", 100.0);
            }
            if (bridges >= 120)
            {
                AchievementProgress("BuiltBridges120", 100.0);
            }
            if (bridges >= 160)
            {
                AchievementProgress("BuiltBridges160", 100.0);
            }
            if (bridges >= 200)
            {
                AchievementProgress("BuiltBridges200", 100.0);
            }
        }
        else
        {
            if (bridges == 20)
            {
                AchievementProgress("BuiltBridges20", 100.0);
            }
            if (bridges == 40)
            {
                AchievementProgress("BuiltBridges40", 100.0);
            }
            if (bridges == 80)
            {
                AchievementProgress("BuiltBridges80", 100.0);
            }
            if (bridges == 120)
            {
                AchievementProgress("BuiltBridges120", 100.0);
            }
            if (bridges == 160)
            {
                AchievementProgress("BuiltBridges160", 100.0);
            }
            if (bridges == 200)
            {
                AchievementProgress("BuiltBridges200", 100.0);
            }
        }
    }

    /// <summary>
    /// Same two-mode pattern over the KingStunned counter, with thresholds 5, 10, 20 and 80.
    /// </summary>
    public static void UnlockBossStunnedAchivements(bool checkAll)
    {
        int stunned = UserPrefs.GetInt("KingStunned", 0);

        if (checkAll)
        {
            if (stunned >= 5)
            {
                AchievementProgress("KingStunned5", 100.0);
            }
            if (stunned >= 10)
            {
                AchievementProgress("KingStunned10", 100.0);
            }
            if (stunned >= 20)
            {
                AchievementProgress("KingStunned20", 100.0);
            }
            if (stunned >= 80)
            {
                AchievementProgress("KingStunned80", 100.0);
            }
        }
        else
        {
            if (stunned == 5)
            {
                AchievementProgress("KingStunned5", 100.0);
            }
            if (stunned == 10)
            {
                AchievementProgress("KingStunned10", 100.0);
            }
            if (stunned == 20)
            {
                AchievementProgress("KingStunned20", 100.0);
            }
            if (stunned == 80)
            {
                AchievementProgress("KingStunned80", 100.0);
            }
        }
    }

    /// <summary>
    /// Thresholds 5, 20 and 100 on the IngredientsFound counter; a missing counter reads as 0 and
    /// reports nothing.
    /// </summary>
    public static void UnlockIngredientsFoundAchivements(bool checkAll)
    {
        int found = UserPrefs.GetInt("IngredientsFound", 0);

        if (checkAll)
        {
            if (found >= 5)
            {
                AchievementProgress("IngredientsFound5", 100.0);
            }
            if (found >= 20)
            {
                AchievementProgress("IngredientsFound20", 100.0);
            }
            if (found >= 100)
            {
                AchievementProgress("IngredientsFound100", 100.0);
            }
        }
        else
        {
            if (found == 5)
            {
                AchievementProgress("IngredientsFound5", 100.0);
            }
            if (found == 20)
            {
                AchievementProgress("IngredientsFound20", 100.0);
            }
            if (found == 100)
            {
                AchievementProgress("IngredientsFound100", 100.0);
            }
        }
    }

    /// <summary>
    /// Thresholds 5, 20 and 80 on the BoostersBaked counter, with the same two modes.
    /// </summary>
    public static void UnlockBoostersBakedAchivements(bool checkAll)
    {
        int boosters = UserPrefs.GetInt("BoostersBaked", 0);

        if (checkAll)
        {
            if (boosters >= 5)
            {
                AchievementProgress("BoostersBaked5", 100.0);
            }
            if (boosters >= 20)
            {
                AchievementProgress("BoostersBaked20", 100.0);
            }
            if (boosters >= 80)
            {
                AchievementProgress("BoostersBaked80", 100.0);
            }
        }
        else
        {
            if (boosters == 5)
            {
                AchievementProgress("BoostersBaked5", 100.0);
            }
            if (boosters == 20)
            {
                AchievementProgress("BoostersBaked20", 100.0);
            }
            if (boosters == 80)
            {
                AchievementProgress("BoostersBaked80", 100.0);
            }
        }
    }

    /// <summary>
    /// Thresholds 10, 25, 75 and 100 on the CandiesUnlocked counter.
    /// </summary>
    public static void UnlockCandiesUnlockedAchivements(bool checkAll)
    {
        int candies = UserPrefs.GetInt("CandiesUnlocked", 0);

        if (checkAll)
        {
            if (candies >= 10)
            {
                AchievementProgress("CandiesUnlocked10", 100.0);
            }
            if (candies >= 25)
            {
                AchievementProgress("CandiesUnlocked25", 100.0);
            }
            if (candies >= 75)
            {
                AchievementProgress("CandiesUnlocked75", 100.0);
            }
            if (candies >= 100)
            {
                AchievementProgress("CandiesUnlocked100", 100.0);
            }
        }
        else
        {
            if (candies == 10)
            {
                AchievementProgress("CandiesUnlocked10", 100.0);
            }
            if (candies == 25)
            {
                AchievementProgress("CandiesUnlocked25", 100.0);
            }
            if (candies == 75)
            {
                AchievementProgress("CandiesUnlocked75", 100.0);
            }
            if (candies == 100)
            {
                AchievementProgress("CandiesUnlocked100", 100.0);
            }
        }
    }

    /// <summary>
    /// Only two thresholds, 5 and 80, on the GiftsSent counter.
    /// </summary>
    public static void UnlockGiftsSentAchivements(bool checkAll)
    {
        int gifts = UserPrefs.GetInt("GiftsSent", 0);

        if (checkAll)
        {
            if (gifts >= 5)
            {
                AchievementProgress("GiftsSent5", 100.0);
            }
            if (gifts >= 80)
            {
                AchievementProgress("GiftsSent80", 100.0);
            }
        }
        else
        {
            if (gifts == 5)
            {
                AchievementProgress("GiftsSent5", 100.0);
            }
            if (gifts == 80)
            {
                AchievementProgress("GiftsSent80", 100.0);
            }
        }
    }

    /// <summary>
    /// Has no checkAll mode: the achievement is reported each time this runs while the stored
    /// fbConnected value is exactly 1.
    /// </summary>
    public static void UnlockFacebookConnectAhivement()
    {
        int fb = UserPrefs.GetInt("fbConnected", 0);

        if (fb == 1)
        {
            AchievementProgress("FacebookConnect", 100.0);
        }
    }
    #endregion
}

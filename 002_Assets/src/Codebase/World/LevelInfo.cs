/*
 * Builds the data for one level. The game mode, booster list and placeholder friend scores are
 * read from a JSON text asset in Resources. The player's own stars, score, name and Facebook id
 * come from the Account singleton. If the asset is missing, GameMode stays null and both lists
 * stay empty, but Score is still filled.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Ionic.Zlib;
using Assets.Account;
using Newtonsoft.Json.Linq;

public class LevelInfo
{
    private const string zipLocation = "JSON/zip/";
    public string GameMode;
    public int LevelNumber;
    public List<IngameBoosts> Boosters;
    public List<UserLevelScore> FakeFriends;
    public UserLevelScore Score;
    public LevelInfo(int levelNumber)
    {
        Boosters = new List<IngameBoosts>();
        FakeFriends = new List<UserLevelScore>();
        LevelNumber = levelNumber;
        // Both lists must exist before this call because the setup helpers append to them.
        ReadJsonData(zipLocation, levelNumber.ToString());
        Score = new UserLevelScore
        {
            Stars = Account.Instance.LevelStats.GetNumberOfStars(levelNumber),
            Score = Account.Instance.LevelStats.GetScore(levelNumber),
            Username = Account.Instance.User.Name,
            FacebookId = Account.Instance.User.FacebookId
        };
    }

    private void ReadJsonData(string zipLocation, string levelNumber)
    {
        // For level 7 this loads the Resources path JSON/zip/level7.
        TextAsset zipped = UnityEngine.Resources.Load(zipLocation + "level" + levelNumber) as TextAsset;
        if (zipped == null)
        {
            return;
        }
        string info = zipped.text;
        var jsonObject = JObject.Parse(info);
        // A file without a gamemode object makes the next line throw, while boosts and
        // fakeFriendHighscores are optional.
        var gameModeObject = (JObject)jsonObject["gamemode"];
        GameMode = (string)gameModeObject["name"];
        JToken boostsArray;
        if (jsonObject.TryGetValue("boosts", out boostsArray))
        {
            setupBoosts((JArray)boostsArray);
        }
        JToken friendsArray;
        if (jsonObject.TryGetValue("fakeFriendHighscores", out friendsArray))
        {
            setupFakeFriends((JArray)friendsArray);
        }
    }

    void setupBoosts(JArray boostsArray)
    {
        foreach (JToken t in boostsArray)
        {
            // Each entry is an integer cast directly to IngameBoosts, so file values must match
            // that enum's numbering.
            Boosters.Add((IngameBoosts)t.Value<int>());
        }
    }

    void setupFakeFriends(JArray friendsArray)
    {
        // Names are numbered from 1 in file order, so the third entry becomes player3 with an
        // empty Facebook id.
        var index = 1;
        foreach (JToken t in friendsArray)
        {
            FakeFriends.Add(new UserLevelScore
            {
                Score = t.Value<int>("score"),
                Username = "player" + index,
                FacebookId = string.Empty,
                IsFake = true
            });
            index++;
        }
    }
}

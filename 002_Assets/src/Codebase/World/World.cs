/*
 * Loads the level table for one world and answers mode, bandit and boss queries about it. Lookups
 * index the dictionaries directly, so they throw for levels outside the loaded world or before
 * loading.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Account;
using Newtonsoft.Json.Linq;
using SweetAssets.SweetResources;
using UnityEngine;

public class World : MonoBehaviour
{
    public bool IsLoaded;
    Dictionary<int, string> levelGameModes = new Dictionary<int, string>(12);
    Dictionary<int, bool> levelHasBandits = new Dictionary<int, bool>(12);

    int worldNumber;
    public List<LevelButton> Buttons;

    public IEnumerator LoadLevelInfos(MonoBehaviour parent)
    {
        // Only the first button decides which world file is read, so Buttons must be non-empty and
        // belong to one world.
        worldNumber = WorldMediator.GetWorldForLevel(Buttons[0].LevelNumber);
        var sweetResources = new SweetResources();
        var sweetResource = sweetResources.LoadResource<TextAsset>(string.Format("JSON/Level/world_{0}", worldNumber));

        yield return parent.StartCoroutine(sweetResource.Wait());

        var data = JObject.Parse(sweetResource.Resource.text);
        if (data == null)
        {
            yield break;
        }
        var jsonArrayLevels = (JArray) data["levels"];
        foreach (JToken jsonToken in jsonArrayLevels)
        {
            // Dictionary.Add throws if a level number appears twice.
            levelHasBandits.Add(jsonToken.Value<int>("level"), jsonToken.Value<bool>("banditsEnabled"));
            levelGameModes.Add(jsonToken.Value<int>("level"), jsonToken.Value<string>("mode"));
            // This runs after the mode is stored, because IsLevelBossLevel reads levelGameModes.
            if (IsLevelBossLevel(jsonToken.Value<int>("level"))) WorldMediator.Instance.BossLevels.Add(jsonToken.Value<int>("level"));
        }
        // Button loads are started but not awaited, so IsLoaded becomes true while they may still
        // run.
        foreach (var button in Buttons) parent.StartCoroutine(button.Load(this));
        IsLoaded = true;
    }

    public string GetGameModeFromLevel(int level)
    {
        return levelGameModes[level];
    }

    public bool IsLevelBanditLevel(int level)
    {
        return levelHasBandits[level];
    }

    public bool IsLevelBossLevel(int level)
    {
        return levelGameModes[level] == "BossMode";
    }

    public int TryGetNextBossLevel(int level)
    {
        // Example: with boss levels 12 and 24, level 12 gives 24 and level 30 gives -1.
        var bossLevels = levelGameModes.Where(l => l.Value == "BossMode").Select(l => l.Key).ToList();
        bossLevels.Sort();
        foreach (var bossLevel in bossLevels)
        {
            if (bossLevel > level)
            {
                return bossLevel;
            }
        }
        return -1;
    }
}

/*
 * Loads a level description from JSON and applies it to the running Match3Grid: grid size, move
 * limit, game mode, star scores, spawn colours, tiles, placed objects and boosts. LoadLevel waits
 * for the SweetResources loader, fetches the text asset named "level" plus the number and hands it
 * to parseJson, which LoadLevelFromEditor also calls with raw text. parseJson has to set MaxX and
 * MaxY before createTiles allocates the grid, and tiles must exist before createObjects assigns
 * objects into them. SetupSpawnQueues is a separate public step that rereads the kept root to fill
 * ImpactGravityManager spawn points, using the colours and game mode parsed earlier.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class M3LevelData
{
    /// <summary>
    /// Kept after parsing so SetupSpawnQueues can read the spawn queues later.
    /// </summary>
    public JObject root;
    public JObject gameModeSettings;

    /// <summary>
    /// Stays null when the JSON has no "seed" key.
    /// </summary>
    public int? Seed = null;
    public int LevelNumber;
    public string LevelName;
    public string GameMode;

    public StarScore TargetScore = new StarScore();
    public int MaxMoves;

    /// <summary>
    /// Colour entries with a positive "num"; the random queue helpers pick among these entries.
    /// </summary>
    public List<M3ObjectSpawn> colors = new List<M3ObjectSpawn>();
    public List<IngameBoosts> boosts = new List<IngameBoosts>();
	

	public const string jsonZipLocation = "JSON/zip/";
    
    public IEnumerator LoadLevel(int levelNumber)
    {
        LevelNumber = levelNumber;
        LevelName = "level" + levelNumber;

        var sweetResources = UnityEngine.Object.FindObjectOfType<SweetAssets.SweetResources.SweetResources>();

        // The coroutine yields one frame per check until the loader is ready and then until the
        // asset request finishes.
        while (!sweetResources.IsReady)
        {
            yield return null;
        }

        var request = sweetResources.LoadAssetAsync<TextAsset>(LevelName);

        while (!request.isDone)
        {
            yield return null;
        }

        parseJson(read(request.asset));
    }

    private void parseJson(string s)
    {
        root = JObject.Parse(s);

        JToken t;
        // Only seed, tiles, objects and boosts are optional; grid size, moves, gamemode, stars and
        // colors are read without checks and must be present.
        if (root.TryGetValue("seed", out t))
        {
            Seed = t.Value<int>();
        }

        Match3Grid.Instance.MaxX = root["maxx"].Value<int>();       //grid size x
        Match3Grid.Instance.MaxY = root["maxy"].Value<int>();      //grid size y

        MaxMoves = root["moves"].Value<int>();

        setupGameMode((JObject)root["gamemode"]);

        // The first three entries of "stars" fill the three star thresholds in order.
        JArray sta = (JArray)root["stars"];

        TargetScore.First = (int)sta[0];
        TargetScore.Second = (int)sta[1];
        TargetScore.Third = (int)sta[2];

        setupColors((JArray)root["colors"]);

        JToken ts;

        // Without a "tiles" key createTiles is skipped, so no grid is allocated here.
        if (root.TryGetValue("tiles", out ts))
        {
            createTiles((JArray)ts);
        }

        JToken obs;

        if (root.TryGetValue("objects", out obs))
        {
            createObjects((JArray)obs);
        }

        JToken bst;

        if (root.TryGetValue("boosts", out bst))
        {
            setupBoosts((JArray)bst);
        }
    }

    private void setupGameMode(JObject gameMode)
    {
        GameMode = GetGameModeNameString(gameMode);
        // The mode object comes from GameModeFactory by its "name", and its "settings" object is
        // kept as raw JSON in gameModeSettings.
        var gm = Match3Grid.Instance.GameModeFactory.Get(gameMode["name"].Value<string>());
        gameModeSettings = (JObject)gameMode["settings"];
        Match3Grid.Instance.currentGameMode = gm;
    }

    private void setupBoosts(JArray boostsArray)
    {
        foreach (var boostToken in boostsArray)
        {
            // Each boost id is cast straight to IngameBoosts.
            this.boosts.Add((IngameBoosts) boostToken.Value<int>());
        }
    }

    private void setupColors(JArray clr)
    {
        foreach (JObject c in clr)
        {

            M3ObjectSpawn spawn = new M3ObjectSpawn()
            {
                color = (M3Color)(int)c["color"],
                chance = (int)c["num"]
            };

            // Entries with num 0 or below are dropped, so such a colour is never picked by the
            // queue helpers.
            if (spawn.chance > 0)
            colors.Add(spawn);
        }
    }

    /// <summary>
    /// Each "spawnQueues" entry names a spawn point by "x", lists objects to enqueue there and may
    /// set candy bag and ingredient chances.
    /// </summary>
    public void SetupSpawnQueues()
    {
        JToken queues;
        if(!root.TryGetValue("spawnQueues", out queues))
        {
            return;
        }
        
        foreach(JObject spawnQueueObj in (JArray)queues)
        {
            var spawnIndex = spawnQueueObj["x"].Value<int>();
            var spawnObjs = spawnQueueObj["queue"].Values<JObject>();

            List<SpawnPoint.QueueObject> spawnObjList = new List<SpawnPoint.QueueObject>();

            var bagChanceDefault = 0.0f;
            var ingChanceDefault = 0.0f;

            // Defaults by level: up to level 13 both are 0; above it, CollectCandy and Boss modes
            // get 5 and 0.45, every other mode 0.15 and 0.35.
            if(LevelNumber > 13)
            {
	            bagChanceDefault = 5f;
	            if (Match3Grid.Instance.currentGameMode is CollectCandyGameMode || 
	                Match3Grid.Instance.currentGameMode is BossGameMode)
	            {
		            ingChanceDefault = 0.45f;
	            }
	            else
	            {
		            bagChanceDefault = 0.15f;
		            ingChanceDefault = 0.35f;
	            }
            }
            
            JToken candyBagChance;
            // A JSON candyBagChance replaces the default even when 0, while
            // candyBagIngredientChance only replaces it when above 0; level 20 in another mode
            // with both set to 0 ends at 0 and 0.35.
            if (spawnQueueObj.TryGetValue("candyBagChance", out candyBagChance))
            {
                var val = (float)candyBagChance;
                bagChanceDefault = val;
            }

            JToken candyBagIngredientChance;
            if (spawnQueueObj.TryGetValue("candyBagIngredientChance", out candyBagIngredientChance))
            {
                var val = (float)candyBagIngredientChance;
                if (val > 0.0f)
                {
                    ingChanceDefault = val;
                }
            }
            
            foreach(JObject spawnObj in spawnObjs)
            {
                string prefabName = spawnObj["path"].ToString();
                M3Color color = M3Color.NONE;
                JToken c;
                if(spawnObj.TryGetValue("color", out c))
                {
                    color = (M3Color)(int)c;
                }
                
                spawnObjList.Add(SetUpQueueObject(prefabName, color));
            }

            // "x" indexes SpawnPoints directly, so it has to be a valid spawn point index.
            ImpactGravityManager.Instance.SpawnPoints[spawnIndex].CandyBagSpawnChance = bagChanceDefault;
            ImpactGravityManager.Instance.SpawnPoints[spawnIndex].IngredientChance = ingChanceDefault;
            ImpactGravityManager.Instance.SpawnPoints[spawnIndex].Enqueue(spawnObjList);
        }
    }

    /// <summary>
    /// The three random names are resolved now; any other path is queued as given with the JSON
    /// colour, or M3Color.NONE without one.
    /// </summary>
    private SpawnPoint.QueueObject SetUpQueueObject(string prefabName, M3Color prefabColor)
    {
        switch (prefabName)
        {
            case "random_usual_candy":
                return CreateRandomUsualCandy();
            case "random_special_candy":
                return CreateRandomSpecialCandy();
            case "random_candy_bag":

                return CreateRandomCandyBag();
            default:
                return new SpawnPoint.QueueObject { PrefabName = prefabName, Color = prefabColor };
        }
    }

    /// <summary>
    /// Picks one colors entry uniformly, ignoring its num weight; when the game mode restricts
    /// colours and excludes it, a plain candy of that colour is queued instead of a bag.
    /// </summary>
    private SpawnPoint.QueueObject CreateRandomCandyBag()
    {
        var randomChildIndex = UnityEngine.Random.Range(0, colors.Count);
        M3Color randomColor;
        var randomChild = colors[randomChildIndex];
        randomColor = randomChild.color;

        if (Match3Grid.Instance.currentGameMode.GetColors() != null &&
            !Match3Grid.Instance.currentGameMode.GetColors().Contains(randomColor))
        {
	        return new SpawnPoint.QueueObject { PrefabName = Match3Grid.Instance.currentGame.GetGenerator().GetObjectName(randomColor) };
        }

        return new SpawnPoint.QueueObject { PrefabName = "CandyBag", Color = randomColor };
    }

    private SpawnPoint.QueueObject CreateRandomUsualCandy()
    {
        var randomChildIndex = UnityEngine.Random.Range(0, colors.Count);
        M3Color randomColor;
        var randomChild = colors[randomChildIndex];
        randomColor = randomChild.color;

        // The prefab name comes from the generator for the chosen colour; Color is left unset.
        return new SpawnPoint.QueueObject { PrefabName = Match3Grid.Instance.currentGame.GetGenerator().GetObjectName(randomColor) };
    }

    /// <summary>
    /// One of five special prefabs is picked uniformly; ColorBomb gets no colour, the others a
    /// colour drawn uniformly from colors.
    /// </summary>
    private SpawnPoint.QueueObject CreateRandomSpecialCandy()
    {
        string[] bombs = new string[]
        {
            "ColorBomb",
            "HorizontalBlast",
            "Exploding",
            "XBlast",
            "VerticalBlast"
        };

        var randomBombIndex = UnityEngine.Random.Range(0, bombs.Length);
        var objectname = bombs[randomBombIndex];

        var randomChildIndex = UnityEngine.Random.Range(0, colors.Count);
        M3Color randomColor;
        var randomChild = colors[randomChildIndex];
        randomColor = randomChild.color;

        return new SpawnPoint.QueueObject { PrefabName = objectname, Color = objectname == "ColorBomb" ? M3Color.NONE : randomColor };
    }

	/// <summary>
	/// Parses every tile entry first, then allocates MaxX columns of MaxY cells, then places the
	/// listed tiles with their optional settings.
	/// </summary>
	void createTiles(JArray tiles)
	{
		List<SpawnInfo> tileSpawns = new List<SpawnInfo>();
		foreach (JObject t in tiles)
		{
			var s = new SpawnInfo()
			{
				prefab = t["p"].Value<string>(),
				x = t["x"].Value<int>(),
				y = t["y"].Value<int>()
			};

			JToken hotspotDataToken;
			if (t.TryGetValue("settings", out hotspotDataToken))
			{
				s.Settings = (JObject)hotspotDataToken;
			}

			tileSpawns.Add(s);
		}

		Match3Grid.Instance.grid = new M3BaseTile[Match3Grid.Instance.MaxX][];
		
		for (var i = 0; i < Match3Grid.Instance.MaxX; i++)
		{
			Match3Grid.Instance.grid[i] = new M3BaseTile[Match3Grid.Instance.MaxY];
		}

		foreach (var spawn in tileSpawns)
		{
			M3BaseTile t = M3BaseTile.CreateTile(spawn);


			if (spawn.Settings != null)
			{
				// Settings only reach tiles implementing ISettingsObject; for others an error is
				// logged and the tile is still placed.
				if (t is ISettingsObject)
					((ISettingsObject)t).DeserializeSettings(spawn.Settings);
				else
					Debug.LogError("Trying to set settings for invalid object.");
			}

			Match3Grid.Instance.grid.AppendTile(t, spawn.x, spawn.y);
		}

		// Every cell the JSON left empty gets a standard tile, so no cell is null when
		// CreateBorders runs.
		for (var i = 0; i < Match3Grid.Instance.grid.Length; i++)
		{
			for (var j = 0; j < Match3Grid.Instance.grid[i].Length; j++)
			{
				if (Match3Grid.Instance.grid[i][j] == null)
				{
					var t = M3BaseTile.CreateStandard(i, j);
					Match3Grid.Instance.grid.PlaceTile(t, i, j);
				}
			}
		}

		Match3Grid.Instance.CreateBorders ();
	}

	/// <summary>
	/// Each object comes from the current game's generator, takes an optional "color" override, is
	/// moved to its cell's world position and handed to AssignTile with the tile already in that
	/// cell.
	/// </summary>
	void createObjects(JArray objects)
	{
		foreach (JObject o in objects)
		{
			var s = new SpawnInfo()
			{
				prefab = o["p"].Value<string>(),
				x = o["x"].Value<int>(),
				y = o["y"].Value<int>()
			};

		    var obj = Match3Grid.Instance.currentGame.GetGenerator().GetObject(s.prefab);

		    if (o["color"] != null)
		    {
				obj.color = (M3Color)o["color"].Value<int>();
			}
		    
		    obj.transform.position = Match3Grid.Instance.GetPositionFromGrid(s.x, s.y);

		    Match3Grid.Instance.AssignTile(Match3Grid.Instance.grid[s.x][s.y], obj, AssignAction.SPAWN, 0.5f);
		}
	}

	/// <summary>
	/// Parses raw JSON directly, skipping the asset loading in LoadLevel.
	/// </summary>
	public void LoadLevelFromEditor(string json)
	{
		this.parseJson(json);
	}

	/// <summary>
	/// The asset's text is returned as is; nothing is unpacked here.
	/// </summary>
	string read(TextAsset zippedLevel)
	{
		return zippedLevel.text;
	}
	
	/// <summary>
	/// Loads the same level asset but only records LevelNumber, LevelName and the game mode name,
	/// leaving the grid untouched.
	/// </summary>
	public IEnumerator GetGameModeName(int levelNumber)
    {
	    LevelNumber = levelNumber;
	    LevelName = "level" + levelNumber;

	    var sweetResources = UnityEngine.Object.FindObjectOfType<SweetAssets.SweetResources.SweetResources>();

	    var request = sweetResources.LoadAssetAsync<TextAsset>(LevelName);

	    while (!request.isDone)
	    {
		    yield return null;
	    }

	    var rootObj = JObject.Parse(read(request.asset));

	    GameMode = GetGameModeNameString ((JObject)rootObj["gamemode"]);
    }

	private string GetGameModeNameString(JObject gameMode)
    {
	    return gameMode["name"].Value<string>();
    }
}

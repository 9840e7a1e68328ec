/*
 * Keeps each level's stars and highscore in UserPrefs under the keys "NumStars"+level and
 * "HighscoreLevel"+level, syncs them with the backend over HTTP POST, and caches friends' level
 * highscores in an ES2 save file. GetServerContent starts a fetch whose callback,
 * levelStatsLoaded, merges server stats into the prefs, uploads any local scores the server lacks
 * or has lower, and then fires LevelStatsLoaded. UpdateLevel records a finished level, rewrites
 * the cached leaderboard through AddNewHighscore and uploads through sendUpdateLevel, whose
 * response refreshes the user info. Friends' scores come in through FriendsLevelStatsLoaded (one
 * level) or AllFriendsLevelStatsLoaded (several levels), are saved with ESExtension and are read
 * back by GetHighscoresByLevel.
 */
using System;
using System.Collections;
using Assets.Account;
using Assets.Match3.TileTravels;
using SimpleJSON;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;




public class LevelService
{
	/// <summary>
	/// Joined after the endpoint and before the action name, e.g. Endpoint + "level/" +
	/// "GetLevelStats/".
	/// </summary>
	private static string baseUrl = "level/";
	public static int LastLoadedLevelsAt = -1; // the level where we last fetched the server
	
	public delegate void LevelServiceEventDelegate();
	/// <summary>
	/// Invoked only at the end of a levelStatsLoaded call that found a "Levels" list.
	/// </summary>
	public static LevelServiceEventDelegate LevelStatsLoaded { get; set; }
		
	/// <summary>
	/// Set only when UpdateLevel raises the star count, holding the count from before that raise.
	/// </summary>
	public static int OldStars {get; private set;}
	public static int OldHighScore {get; set;}
	public static int CompletedLevel {get; private set;}
	/// <summary>
	/// This class only ever sets it to true, in UpdateLevel.
	/// </summary>
	public static bool NewStarsAcquired;
	public const int LEVELS_PER_WORLD = 10;

	/// <summary>
	/// ES2 file and tag holding the friends' highscore cache; the file also stores the user id
	/// written by SaveUserID.
	/// </summary>
	private static string savefile = "LS.txt";
	private static string savetag = "Levelscores";

	public static bool Loading { get; set; }
	public static bool IsUploadingLevelScore {get; set;}

	/// <summary>
	/// Cleared when a server fetch starts and set only after server stats have been merged.
	/// </summary>
	private static bool isLoaded;
	public static bool IsLoadingFriendsHighscore {get; set;}

	public static bool IsSynced ()
	{
		return isLoaded;
	}

	public static void GetServerContent ()
	{
		isLoaded = false;
		Loading = true;
		HTTP.Request request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + baseUrl + "GetLevelStats/", AdventureFrameworkGrandWizard.Instance.TokenJSON );
		request.maximumRetryCount = 2;
		// The request body is the user's token JSON; the reply is handled by levelStatsLoaded.
		request.Send(levelStatsLoaded, 15000);
	}

	private static void levelStatsLoaded(HTTP.Request request)
	{
		// The progress bump happens before any check, so a failed response also counts towards
		// loading.
		AdventureFrameworkGrandWizard.Instance.backendLoadingPercent += 8.3f;
		if ( request.response == null ) 
		{
			Loading = false;
			return;
		}

		JSONObject json = new JSONObject(request.response.Text);
		// Returning here leaves Loading true and isLoaded false, and LevelStatsLoaded is not
		// invoked.
		if ( json["Levels"] == null )
		{
			// No data at the moment
			return;
		}

		// levelno holds the last level number handled, so the gap fill below relies on entries
		// arriving in ascending order; e.g. with levelno 3 and a next entry for level 6, levels 4
		// and 5 get highscore LEVELS_PER_WORLD and 1 star, and then levelno becomes 6.
		int levelno = 0;
		foreach ( JSONObject levelData in json["Levels"].list )
		{
			// This ugly checks are because there seems to be problems with the games going out of sync
			int levelNumber = (int)levelData["LevelNumber"].n;
			int highscore = (int)levelData["Highscore"].n;
			int startUnlocked = (int)levelData["StarsUnlocked"].n;
			for (; levelno+1<levelNumber; levelno++)
			{
				int missingLevelNumber = levelno+1;
				UserPrefs.SetInt("HighscoreLevel"+missingLevelNumber, LEVELS_PER_WORLD);
				UserPrefs.SetInt("NumStars"+missingLevelNumber, 1);
			}
			levelno = levelNumber;
			// A higher local highscore is re-uploaded with the local stars. Otherwise the server
			// values overwrite both local prefs, even when the local star count is higher.
			if ( Highscore((int)levelData["LevelNumber"].n) > highscore )
			{
				sendUpdateLevel(levelNumber, NumberOfStars(levelNumber), Highscore(levelNumber), true);
			}
			else 
			{
				UserPrefs.SetInt("HighscoreLevel"+levelNumber, highscore);
				UserPrefs.SetInt("NumStars"+levelNumber, startUnlocked);
			}
		}
		LevelService.LastLoadedLevelsAt = AdventureFrameworkGrandWizard.Instance.user.CurrentLevel;
		isLoaded = true;
		Loading = false;
		// Walks on from the last server level while the next level has a local highscore above 0,
		// uploading each one; e.g. if the server ends at 12 and 13 and 14 have local scores, those
		// two are sent and the walk stops at 15.
		for (; Highscore((int)levelno+1)>0; levelno++)
		{
			sendUpdateLevel((int)levelno+1, NumberOfStars((int)levelno+1), Highscore((int)levelno+1), true);
		}

		if ( LevelStatsLoaded != null )
		{
			LevelStatsLoaded.Invoke();
		}
	}

	/// <summary>
	/// Defaults to 0 for a level with no stored value, which the upload walk in levelStatsLoaded
	/// uses as its stop.
	/// </summary>
	public static int NumberOfStars(int levelIndex)
	{
		return UserPrefs.GetInt("NumStars"+levelIndex, 0);
	}

	public static int Highscore (int levelIndex)
	{
		return UserPrefs.GetInt("HighscoreLevel"+levelIndex, 0);
	}

	public static int CurrentLevel ()
	{
		return UserPrefs.GetInt( "CurrentLevel", 0 );
	}

	/// <summary>
	/// Only ever raises the stored level; a lower index is ignored.
	/// </summary>
	public static void RefreshCurrentLevel(int levelIndex)
	{
		if ( CurrentLevel() < levelIndex )
		{
			UserPrefs.SetInt( "CurrentLevel", levelIndex );
		}
	}

	/// <summary>
	/// Both comparisons read the stored values before anything is written. Prefs only grow, but the
	/// upload gets the values passed in, even when they are lower than the stored ones.
	/// </summary>
	public static void UpdateLevel (int levelIndex, int numStars, int highscore)
	{
		bool newStars = numStars > NumberOfStars(levelIndex);
		bool newHighscore = highscore > Highscore(levelIndex);

		// Captured before the write below, so callers can compare the old score with the new one.
		OldHighScore = UserPrefs.GetInt("HighscoreLevel"+levelIndex, 0);
		CompletedLevel = levelIndex;

		if ( newStars )
		{
			OldStars = UserPrefs.GetInt("NumStars"+levelIndex, 0);
			UserPrefs.SetInt("NumStars"+levelIndex, numStars);
			NewStarsAcquired = true;
			WorldMapProperites.ShowPlayerStarProgress = true;
		}

		if ( newHighscore )
		{
			UserPrefs.SetInt("HighscoreLevel"+levelIndex, highscore);
			AddNewHighscore (levelIndex, highscore, numStars);
		}

		sendUpdateLevel(levelIndex, numStars, highscore);
	}

	private static void sendUpdateLevel(int levelIndex, int numStars, int highscore, bool ignoreDust=false)
	{
		if ( AdventureFrameworkGrandWizard.Instance == null )
		{
			return;
		}

		bool didIncreaseLevel = false;
		// Integer division picks the world: level 25 gives 25/10 + 1 = 3, and level 20 also gives
		// 3.
		if ( levelIndex > AdventureFrameworkGrandWizard.Instance.user.CurrentLevel && numStars > 0 )
		{
			didIncreaseLevel = true;
			AdventureFrameworkGrandWizard.Instance.user.CurrentLevel = levelIndex;
			AdventureFrameworkGrandWizard.Instance.user.MaxWorldUnlocked = Mathf.FloorToInt( levelIndex / LEVELS_PER_WORLD ) + 1;
		}

		// A result with stars adds one life. When not authenticated or offline, only the user
		// prefs are saved and nothing is uploaded. A zero-star result skips both and is always
		// uploaded.
		if ( numStars > 0 )
		{
			LifeManager.Instance.AddLife(1, false);

			if ( !AdventureFrameworkGrandWizard.Instance.IsAuthenticated || Application.internetReachability == NetworkReachability.NotReachable )
			{
				// Cannot authenicate - can send dust update to server or no internet
				AdventureFrameworkGrandWizard.Instance.user.SaveUserPrefs();
				return;
			}
		}

	
		Hashtable postData = new Hashtable(4);
		postData.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
		postData.Add("Level", levelIndex);
		postData.Add("Score", highscore);
		postData.Add("Stars", numStars);
		postData.Add("Dust", 0);
		// Stays true until userinfoResponse runs.
		IsUploadingLevelScore = true;
		HTTP.Request request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + baseUrl + "UpdateLevelScore/", postData );
		request.maximumRetryCount = 2;
		request.Send(userinfoResponse, 15000);
	}

	private static void userinfoResponse(HTTP.Request request)
	{
		IsUploadingLevelScore = false;
		// The flag is cleared before the null check, so a failed upload does not leave it set.
		if ( request.response == null ) return;

		JSONObject userJson = new JSONObject(request.response.Text);
		AdventureFrameworkGrandWizard.Instance.FillUserInfo(userJson);
	}

	/// <summary>
	/// Loads the whole cached dictionary on every call and returns null when the file is missing,
	/// the load gives null or the level is absent. A friends refresh starts only when the level is
	/// cached, loadFacebook is true, no refresh is running and Facebook is connected.
	/// </summary>
	public static LevelHighscores GetHighscoresByLevel (int levelNumber, bool loadFacebook = false)
	{	
		if(ES2.Exists(savefile))
		{
			Debug.Log("ES2 exists");
			LevelHighscores highscore = null;
			Dictionary<int, LevelHighscores> tempD = ESExtension.LoadLevelHighscores(savefile, savetag);
			if(tempD != null)
			{
				Debug.Log("tempD is not null");
				if(tempD.TryGetValue(levelNumber, out highscore))
				{
					Debug.Log("Highscore" + tempD[levelNumber].LevelNumber + "levelnumber: " + levelNumber);
					if(loadFacebook && IsLoadingFriendsHighscore == false && Account.Instance.Facebook.IsConnected)
					{
						IsLoadingFriendsHighscore = true;
						FacebookWrapper.LoadFriendsLevelStats(levelNumber, OnRefresh);
					}

					return highscore;
				}
			}
		}

		return null;
	}

	public static void OnRefresh (bool success)
	{
	}

	public static bool FirstTimeLoadFriendsHighscore()
	{

		//only load if the Highscores concern not our own player, because after facebook connects with player they almost have all the same highscore
		string theID = ESExtension.LoadUserID(savefile);
		// The stored id matches the current Facebook user after a first load, so the full friends
		// request runs only once per user id.
		if(theID == AdventureFrameworkGrandWizard.Instance.user.FacebookId) 
		{
			return false;
		}
		FacebookWrapper.LoadAllFriendsLevelStats();
		ESExtension.SaveUserID(savefile);

		return true;
		
	}

	/// <summary>
	/// Returns false when there is no response or the status is not 200, and true otherwise.
	/// levelIndex stays 0 unless entries exist. IsLoadingFriendsHighscore is cleared only on the
	/// path that parses entries and saves them.
	/// </summary>
	public static bool FriendsLevelStatsLoaded (HTTP.Request request, out int levelIndex)
	{
		levelIndex = 0;
		if ( request.response == null )
		{
			return false;
		}

		if ( request.response.status != 200 )
		{
			// Possibly a timeout. We try again later :-)
			return false;
		}

		JSONObject levelsJson = new JSONObject(request.response.Text);
		
		if ( levelsJson["Levels"] == null )
		{
			return true;
		}
		
		if ( levelsJson["Levels"].list.Count <= 0 )
		{
			// No level scores from friends on that level. Fair enough. We should still mark it as the level has been loaded and is up to date.
			return true;
		}

		long currentLevel = 0;
		ArrayList tempList = new ArrayList();
		
		foreach ( JSONObject entry in levelsJson["Levels"].list )
		{
			long userId = (long)entry["UserId"].n;
			int score = (int)entry["Highscore"].n;
			int stars = (int)entry["StarsUnlocked"].n;
			
			// The level number is taken from the first entry only; the code treats every entry as
			// belonging to that level.
			if ( currentLevel == 0 )
			{
				currentLevel = (long)entry["LevelNumber"].n;
				levelIndex = (int)currentLevel;
			};
			
			UserDetails user;
			
			// The own id maps to the local user and other ids to friends. An unknown id still adds
			// a score, but with no name or FacebookId.
			if ( userId == AdventureFrameworkGrandWizard.Instance.user.UserId )
			{
				user = AdventureFrameworkGrandWizard.Instance.user;
			}
			else
			{
				user = AdventureFrameworkGrandWizard.Instance.GetFriendByUserId(userId);
			}

			UserLevelScore newscore = new UserLevelScore();
			newscore.Score = score;
			newscore.Stars = stars;
			
			if (user != null )
			{
				newscore.FacebookId = user.FacebookId;
				newscore.Username = user.Name;
			}

			tempList.Add(newscore);
		}


		LevelHighscores tempLevelHighscore = new LevelHighscores();
		tempLevelHighscore.LevelNumber = levelIndex;		//level to which this Highscores belongs.
		tempLevelHighscore.Scores = (UserLevelScore[])tempList.ToArray(typeof(UserLevelScore));

		Dictionary<int, LevelHighscores> levelAndHighscoresDict = new Dictionary<int, LevelHighscores>
		{
			{levelIndex, tempLevelHighscore}
			
		};

		Debug.Log("Trying to save");
		ESExtension.SaveLevelHighscores(levelAndHighscoresDict, savefile, savetag);
		IsLoadingFriendsHighscore = false;
		return true;
	}

	public static void AllFriendsLevelStatsLoaded (HTTP.Request request)
	{
		if ( request.response == null )
		{
			Debug.Log("LevelServices:FriendsLevelStatsLoaded Request response == null");
			return;
		}
		
		if ( request.response.status != 200 )
		{
			Debug.Log("LevelServices:FriendsLevelStatsLoaded Request status != 200");
			return;
		}
		
		JSONObject levelsJson = new JSONObject(request.response.Text);
		
		if ( levelsJson["Levels"] == null )
		{
			Debug.Log("LevelServices:FriendsLevelStatsLoaded json[Levels] == null");
			return;
		}
		
		if ( levelsJson["Levels"].list.Count <= 0 )
		{
			Debug.Log("LevelServices:FriendsLevelStatsLoaded json[Levels] == null");
			return;
		}
		
		// levels and tempList are filled in step, so index i in one matches index i in the other.
		List<int> levels = new List<int>();
		ArrayList tempList = new ArrayList();
		
		foreach ( JSONObject entry in levelsJson["Levels"].list )
		{
			long userId = (long)entry["UserId"].n;
			int score = (int)entry["Highscore"].n;
			int stars = (int)entry["StarsUnlocked"].n;
			
			levels.Add((int)entry["LevelNumber"].n);
			

			
			UserDetails user;
			
			if ( userId == AdventureFrameworkGrandWizard.Instance.user.UserId )
			{
				user = AdventureFrameworkGrandWizard.Instance.user;
			}
			else
			{
				user = AdventureFrameworkGrandWizard.Instance.GetFriendByUserId(userId);
			}

			UserLevelScore newscore = new UserLevelScore();
			newscore.Score = score;
			newscore.Stars = stars;
			
			if (user != null )
			{
				newscore.FacebookId = user.FacebookId;
				newscore.Username = user.Name;
				
			}

			tempList.Add(newscore);
		}

		// Big stuff coming~! Hacky way to save all highscores

		int currentIndex = 0;
		int amountOfFriendDataPerLevel = 0;
		Dictionary<int, LevelHighscores> levelsAndHighscores = new Dictionary<int, LevelHighscores>();
		List<UserLevelScore> listOfHighscores = new List<UserLevelScore>();
		// Splits the entries into runs of one level, so entries for a level must be contiguous.
		// For levels [3,3,5,5,5]: at i=1 the run of 2 ends and level 3 gets entries 0-1, with
		// currentIndex set to 2. The loop stops before the last element, so the final run is never
		// closed here.
		for(int i = 0; i < levels.Count - 1; i++)
		{
			amountOfFriendDataPerLevel++;
			if(levels[i] != levels[i+1])
			{
				for(int j = 0; j < amountOfFriendDataPerLevel; j++)
				{
					listOfHighscores.Add((UserLevelScore)tempList[currentIndex + j]);

				}
				LevelHighscores tempLevelHighscore = new LevelHighscores();
				tempLevelHighscore.LevelNumber = levels[i];		//level to which this Highscores belongs.
				tempLevelHighscore.Scores = listOfHighscores.ToArray();

				levelsAndHighscores.Add(levels[i], tempLevelHighscore);
				currentIndex += amountOfFriendDataPerLevel;
				amountOfFriendDataPerLevel = 0;
				listOfHighscores.Clear();
			}
		}

		// The last run is copied from currentIndex to the end of tempList; in the example above
		// that is entries 2-4 for level 5.
		int lastLevel = levels[levels.Count - 1];
		if(!levelsAndHighscores.ContainsKey(lastLevel))
		{
			for(int j = currentIndex; j < tempList.Count; j++)
			{
				listOfHighscores.Add((UserLevelScore)tempList[j]);
			}
			LevelHighscores lastLevelHighscore = new LevelHighscores();
			lastLevelHighscore.LevelNumber = lastLevel;
			lastLevelHighscore.Scores = listOfHighscores.ToArray();
			levelsAndHighscores.Add(lastLevel, lastLevelHighscore);
		}

		Debug.Log("Trying to save");
		ESExtension.SaveLevelHighscores(levelsAndHighscores, savefile, savetag);

	}

	/// <summary>
	/// Builds the level's leaderboard again. The new score goes in before the first cached score
	/// below it, and any entry with the player's own name is dropped. Cached [A 900, Me 700, B 500]
	/// with a new 800 gives [A 900, Me 800, B 500]. If no cached score is lower, the new score goes
	/// at the end, and with no cache it is the only entry.
	/// </summary>
	private static void AddNewHighscore (int level, int highscore, int stars)
	{
		List <UserLevelScore> newScores = new List<UserLevelScore>();

		//get the exsisting highscore and add its own name and position on the list
		UserLevelScore newscore = new UserLevelScore();
		newscore.Username = Account.Instance.User.Name;
		newscore.FacebookId = Account.Instance.User.FacebookId;
		newscore.Score = highscore;
		newscore.Stars = stars;

		LevelHighscores allScores = GetHighscoresByLevel(level, false);
		bool isAdded = false;
		if(allScores != null)
		{
			for(int i = 0; i < allScores.Scores.Count(); i++)
			{
				if(allScores.Scores[i].Score < highscore && isAdded == false )
				{
					//try adding oneself before making an empty space on the list
					newScores.Add(newscore);
					isAdded = true;

				}
				//make sure the old highscore of oneself is removed
				if(allScores.Scores[i].Username == Account.Instance.User.Name)
				{
					continue;
				}

				newScores.Add(allScores.Scores[i]);
				
				
			}
			if(isAdded == false)
			{
				newScores.Add(newscore);
			}
		}
		else
		{
			newScores.Add(newscore);
		}

		LevelHighscores newHighscores = new LevelHighscores()
		{
			LevelNumber = level,
			Scores = newScores.ToArray()
		};

		Dictionary<int, LevelHighscores> newLevelAndHighscoresDict = new Dictionary<int, LevelHighscores>
		{
			{level, newHighscores}
			
		};

		Debug.Log("Trying to Save");
		ESExtension.SaveLevelHighscores(newLevelAndHighscoresDict, savefile, savetag);
	}
}

/*
 * Runs a match-three board as a Unity component. It loads the level, lays out and frames the grid,
 * and turns swipes into object swaps. A per-frame state machine then drives the board until it
 * settles. Update alternates filling through the game's grid filler with match detection:
 * RunMatchCheck and HasMatch flag matched objects and raise GotMatch. Once no object is active and
 * no delayed destruct remains, Update advances match3GridState and raises GridStable,
 * MoveComplete, RoundComplete or Shuffle. HasDoneMatchCheck is the shared gate; MakeMove,
 * UseBoost, StartGame, UnPauseGame and the GridActions setter clear it to force another settling
 * pass.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Boosters;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Match3Grid : MonoBehaviour
{
	public float DragLimit = 15f;

	public float TileSize = 20f; //The width/height of a tile in world units

	public bool isGridActive;

	public GameObject tilesContainer;
	public GameObject objectContainer;
	public GameObject clippingPlane;

    public GameObject M3GameObject;
    public GameObject CameraHolder;

    public IM3GameModeFactory GameModeFactory;
	public IM3Game currentGame;
	public IM3GameMode currentGameMode;
    public IM3MoveAnimationHandler animationHandler;

    public static int CurrentDebugLevel = 1;

    #region singleton implementation

    private static Match3Grid instance;

	/// <summary>
	/// Lazily resolves the component from a scene object named "Match3Grid" and caches it. Awake
	/// also assigns the cache, so after Awake no lookup happens; if no such object exists, null is
	/// returned and nothing is cached.
	/// </summary>
	public static Match3Grid Instance
	{
		get
		{
			if (instance != null) return instance;

			GameObject gameObject = GameObject.Find("Match3Grid");
			if (gameObject == null) return null;

			instance = gameObject.GetComponent<Match3Grid>();
			return instance;
		}
	}

	#endregion

	/// <summary>
	/// Indexed grid[x][y]. Row y = 0 is the top row on screen, because GetPositionFromGrid lowers
	/// the world y as gridY grows.
	/// </summary>
	public M3BaseTile[][] grid;
    /// <summary>
    /// Column and row counts; SwipeTile rejects moves past them and the camera and clipping plane
    /// are sized from them.
    /// </summary>
    public int MaxX, MaxY;
    public IngameBoosts selectedBoost;
    public M3LevelData currentLevel = new M3LevelData();
	
	private bool hasCheckedShuffle = true;
    /// <summary>
    /// Set by SwipeTile and passed to GotMatch subscribers by RunMatchCheck, so it reflects the
    /// most recent swipe, not necessarily the one that caused a cascade match.
    /// </summary>
    private DragDirection lastDirection;
    /// <summary>
    /// When false, Update runs a full settle pass each frame; when true, the pass is skipped until
    /// something clears it.
    /// </summary>
    public bool HasDoneMatchCheck;

    public SpriteRenderer Background;
    public Image BackgroundTop;

	public bool ShowHints = true;
	private List<M3BaseObject> curHintAnimatedObjects = new List<M3BaseObject>();
	private List<M3BaseObject> curGlisteningObjects = new List<M3BaseObject>();
	#region GridEventSystem
	//
	//	  Event Delegates
	//

	public delegate void TurnEventDelegate();
	public delegate void GotMatchEventDelegate(DragDirection lastDirection, List<M3BaseTile> matches);
	public delegate void ObjectDestroyedEventDelegate(M3BaseObject o, float scoreModifier);
	public delegate void PlayerMoveEventDelegate(M3BaseTile a, M3BaseTile b, bool legalSwitch);
	public delegate void TileDestroyedEventDelegate(M3BaseTile tileRemoved);


	#region M3EventHandling
	//Main game events
	public TurnEventDelegate GameStarted { get; set; }
	public TurnEventDelegate NewMove { get; set; }
	public TurnEventDelegate MoveComplete { get; set; }
	public TurnEventDelegate RoundComplete { get; set; }
	public TurnEventDelegate Shuffle { get; set; }
	public TurnEventDelegate GridSolved { get; set; }
	public TurnEventDelegate GridStable { get; set; }
	public TurnEventDelegate EndGameStarted { get; set; }
	public TurnEventDelegate FailedGameStarted { get; set; }
	public TurnEventDelegate ContinueAfterFail { get; set; }

	public GotMatchEventDelegate GotMatch { get; set; }
	
	public ObjectDestroyedEventDelegate ObjectDestroyed { get; set; }
	public PlayerMoveEventDelegate PlayerMove { get; set; }
	public TileDestroyedEventDelegate TileDestroyed { get; set; }

	#endregion

	#endregion

    #region private variables

	/// <summary>
	/// Seconds in WaitingForUserInput before a hint effect is built.
	/// </summary>
	private const float HINT_TIME = 6f;
	[HideInInspector] public float hintTimer = 0f;
	/// <summary>
	/// True while the filler is still changing the grid; Update does not check matches until it
	/// turns false.
	/// </summary>
	private bool isResolvingFill = false;
	/// <summary>
	/// True while each frame's RunMatchCheck keeps finding a new match group; it blocks filling
	/// until a frame finds none.
	/// </summary>
	private bool isResolvingMatches = false;

    /// <summary>
    /// Static so the values survive the scene reload done by LoadLevelBritetra; Init reads them in
    /// the new scene.
    /// </summary>
    private static string editorJson;
    private static bool loadFromEditor;

	public bool AllowIlligalSwitch { get; set; }

	#endregion

    #region MonoBehaviour

    private int gridActions;

	public float GridHeightPortrait;
	public float GridHeightLandscape;

	/// <summary>
	/// The hint shown to the player, picked once at random from FindHints and reused until a
	/// settled Resolved state clears it.
	/// </summary>
	public List<M3BaseTile> cachedHint { get; set; }

	/// <summary>
	/// Resets the static EndGame flags left by an earlier scene, and ties tutorial start and end to
	/// disabling and enabling the Escape pause.
	/// </summary>
	private void Awake()
	{
		EndGame.IsInvoking = false;
		EndGame.IsTriggering = false;

        TutorialManager.Instance.TutorialStarted += OnDisableBackFunctionality;
        TutorialManager.Instance.TutorialEnded += OnEnableBackFunctionality;
        instance = this;
    }

	private void DebugAssertDelegatesRemovedCorrectly()
	{
		Debug.Log("check delegates");
		SweetDebug.Assert(GotMatch == null, string.Empty);
	}

	private void Start()
	{
		StartCoroutine(Init());
	}

    /// <summary>
    /// Runs as a coroutine because pool setup and level loading are themselves coroutines that must
    /// finish before the game is initialised. isLoaded is set only at the end, so Update does
    /// nothing until this completes.
    /// </summary>
    private IEnumerator Init()
    {
        animationHandler = new GravityGridAnimationHandler();
        GameModeFactory = new GameModeFactory();
        currentGame = M3GameObject.GetInterface<IM3Game>();

		yield return StartCoroutine(InGameObjectPool.Instance.Init());

		if (!loadFromEditor)
		{
		    yield return StartCoroutine(currentLevel.LoadLevel(Assets.WelnoNix.GameSceneProperties.CurrentLevel));
		}
		else
		{
			currentLevel.LoadLevelFromEditor(editorJson);
		}

        gridFiller = currentGame.GetGridFiller();
        currentGame.InitGame();
		// currentGameMode must already be set here; it is dereferenced without a check.
		currentGameMode.InitGame(currentLevel.gameModeSettings);

		if (currentGameMode is BuildBridgeGameMode)
			CBMusicManager.Instance.Play("music_ingame2", 1f);
		else if (currentGameMode is BossGameMode)
			CBMusicManager.Instance.Play("music_ingame_boss", 1f);
		else
			CBMusicManager.Instance.Play("music_ingame", 1f);
		
        Sprite[] sprites;
        if (currentGameMode is BossGameMode)
        {
            sprites = Resources.LoadAll<Sprite>("boss_background");
        }
        else
        {
            // Picks the background set by level number, e.g. level 50 fails the first test and
            // passes level < 81, giving "ingame_background_2"; level 109 or above uses set 4.
            int level = instance.currentLevel.LevelNumber;
            if (level < 37)
            {
                sprites = Resources.LoadAll<Sprite>("ingame_background");
            }
            else if (level < 81)
            {
                sprites = Resources.LoadAll<Sprite>("ingame_background_2");
            }
            else if (level < 109)
            {
                sprites = Resources.LoadAll<Sprite>("ingame_background_3");
            }
            else
            {
                sprites = Resources.LoadAll<Sprite>("ingame_background_4");
            }
        }

        // Each background resource must contain at least two sprites: the first for the board, the
        // second for the top image.
        Background.sprite = sprites[0];
        BackgroundTop.sprite = sprites[1];

        InitClippingArea();
        InitCamera();
        // grid must be populated by the time this runs; every tile gets an intro impact.
        foreach (M3BaseTile[] column in grid)
        {
            foreach (M3BaseTile t in column)
            {
                // Delay grows with gridX + gridY, e.g. tile (3, 6) starts after 0.3 s, so the wave
                // spreads diagonally from the top-left tile.
                float delay = (t.gridX + t.gridY)/30f;
                Vector2 offset = t.transform.position - Vector3.up;
                ImpactGravityManager.Instance.AddImpact(t, offset.normalized, delay, 0.8f, 7,false);
            }
        }
        currentLevel.SetupSpawnQueues();
        isLoaded = true;
    }
	
	/// <summary>
	/// Centres the camera holder on the grid, shifted up by the portrait or landscape offset.
	/// Height comes out negative because y falls with each row. For example, with TileSize 20 and
	/// MaxY 9, height is -180, so the centre sits 90 units below row 0's y before the offset.
	/// </summary>
	private void InitCamera()
	{
        bool portrait = Screen.height > Screen.width;
        Camera cam = Camera.main;
        float width = GetPositionFromGrid(MaxX, 0).x - GetPositionFromGrid(0, 0).x;
        float height = GetPositionFromGrid(0, MaxY).y - GetPositionFromGrid(0, 0).y;
        float heightOffset = portrait ? GridHeightPortrait : GridHeightLandscape;
        CameraHolder.transform.position = transform.TransformPoint(new Vector3(width / 2f, height / 2f + heightOffset, cam.transform.position.z));
		cam.orthographicSize = portrait ? 16.8f : 18f;
        GameObject audioListener = FindObjectOfType<AudioListener>().gameObject;
        // Moves the audio listener to the camera's x and y after the holder has moved.
        audioListener.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, -7);
	}

	/// <summary>
	/// Centres the plane horizontally across the grid, at the top edge of row 0 (row 0 centre y
	/// plus half a tile), and makes it 5 units wider than the grid.
	/// </summary>
	private void InitClippingArea()
	{
		float bottomY = GetPositionFromGrid(0, 0).y;
		float width = GetPositionFromGrid(MaxX, 0).x - GetPositionFromGrid(0, 0).x;

		clippingPlane.transform.localPosition = new Vector3(width / 2f, bottomY + TileSize/2, -2);
        clippingPlane.transform.localScale = new Vector3(width + 5, 3, 1);
	}

    #endregion

	
	/// <summary>
	/// Works in this order each frame: Escape handling, hints, then the settle pass. The settle
	/// pass fills, matches, waits for motion and delayed destructs, marks the grid stable, and
	/// finally advances match3GridState.
	/// </summary>
	void Update()
	{
        if (!isLoaded)
            return;
        // Opens the pause canvas only when no popup is open, back is not disabled and the last
        // popup Escape was over half a second ago.
        if (Input.GetKeyUp(KeyCode.Escape) &&
            !CBPopupStack.Instance.IsPopupOpen && 
            !backFunctionalityDisabled &&
            CBPopupStack.Instance.LastEscapeTime < Time.time - 0.5)
        {
            Instantiate(Resources.Load("PauseCanvas"));
        }
		
		SweetDebug.Assert(GridActions >= 0, "Negative grid actions!");

		// Hints accumulate only while waiting for input. When a hint is already shown, the else
		// branch below runs the collect-candy glisten instead.
		if (match3GridState == Match3GridState.WaitingForUserInput && ShowHints)
		{
			hintTimer += Time.deltaTime;
			if (hintTimer >= HINT_TIME && curHint == null)
			{
				// Gathers every object whose colour is still needed (ToCollect > 0) as a glisten
				// candidate.
				if (currentGameMode is CollectCandyGameMode)
				{
					CollectCandyGameMode collectMode = currentGameMode as CollectCandyGameMode;
					foreach (M3BaseTile tile in grid
					                            .SelectMany(column => column)
					                            .Where(a => a.currentObject)
					                            .Select(a=>a))
					{
						if (collectMode.collectList.Any(collect => tile.currentObject.color == collect.Color && collect.ToCollect > 0))
						{
							curGlisteningObjects.Add(tile.currentObject);
						}
					}
					// Backdating by 3 s means the glisten test (older than 5 s) first passes about
					// 2 s after the hint appears.
					prevGlisteningTime = Time.time - 3f;
				}
			    
				hintTimer = 0;
				// Assumes FindHints returned at least one hint; an empty list would give index 0
				// on an empty list.
				if (cachedHint == null)
				{
					var hints = currentGame.FindHints();
					cachedHint = hints[Random.Range(0, hints.Count)];
				}

			    var newHint = cachedHint;
				curHint = HintEffect.BuildHintEffect(newHint, curHintAnimatedObjects);

				// Objects already animated by the hint are taken out of the glisten list so the
				// two effects do not overlap.
				foreach (M3BaseTile tile in newHint)
				{
					if (tile.currentObject && curGlisteningObjects.Contains(tile.currentObject))
						curGlisteningObjects.Remove(tile.currentObject);
				}
			}
			else
			{
				// Do shiny effect for collect candy..
				if (currentGameMode is CollectCandyGameMode && curGlisteningObjects.Count > 0 && prevGlisteningTime < Time.time - 5)
				{
					var t = curGlisteningObjects[Random.Range(0, curGlisteningObjects.Count)];
					if (t != null)
					{
						prevGlisteningTime = Time.time;
						CFX_SpawnSystem.GetNextObject("Glistening", true).transform.position = t.transform.position + Vector3.back * 2f;
					}
				}
			}
		}
		else if (curHint != null)
		{
			DestroyCurrentHint();
		}

		if (!HasDoneMatchCheck)
		{
			bool haveActiveTiles = GridActive();

			// Fills only when not mid-match and either a fill is in progress or nothing is moving.
			// GridSolved fires on the frame the filler reports no change.
			if (!isResolvingMatches && (isResolvingFill || !haveActiveTiles))
			{
				isResolvingFill = TryFill();
				if (!isResolvingFill && GridSolved != null)
				{
					GridSolved();
				}
			}

			// Match checking waits for filling to finish and for the grid to be still, unless a
			// match chain is already running. It is also held back while the end game is
			// triggering.
			if (!isResolvingFill && 
                (isResolvingMatches || !haveActiveTiles) &&
                !EndGame.IsTriggering)
			{
				bool newMatch = RunMatchCheck();
				if (isResolvingMatches && !newMatch)
				{
					isResolvingMatches = false;
					return; // If we were resolving matches, but there is just no new match we wait for new tiles to land on the grid..
				}
				isResolvingMatches = newMatch;
			}

			if (isResolvingFill || isResolvingMatches)
				return;

			// Anything still animating postpones the state transition to a later frame.
			if (GridActive())
			{
				return;
			}

			// Delayed destructs can start new motion, so stability is declared only on a frame
			// where none were pending.
			if(DestructDelayed())
				return;

			HasDoneMatchCheck = true; // Here we have done everything that will make the grid unstable..
			if (GridStable != null)
			{
				GridStable();
			}

			// A GridStable handler may change GridActions, whose setter clears HasDoneMatchCheck;
			// that restarts the pass next frame.
			if (!HasDoneMatchCheck)
				return;

			// Outstanding grid actions hold the state machine without reopening the pass; changing
			// GridActions reopens it.
			if (GridActions > 0)
			{
				return;
			}

			// Now everything is actually settles down..
			if (match3GridState == Match3GridState.Paused)
			{
				HasDoneMatchCheck = true; // End infinite loop checking..
				return;
			}
			else if (match3GridState == Match3GridState.None)
			{
				HasDoneMatchCheck = false;
				return;
			}
			else if (match3GridState == Match3GridState.BoosterUsed)
			{
				match3GridState = Match3GridState.ResolvingUserInput;
				HasDoneMatchCheck = false;
				return;
			}
			else if (match3GridState == Match3GridState.WaitingForUserInput)
			{
				HasDoneMatchCheck = true; // End infinite loop checking..
				return;
			}
			else if (match3GridState == Match3GridState.Resolved)
			{
				// A settled Resolved board either waits for input when a move exists, or shuffles.
				// After the Shuffle state it returns to Resolved to test again.
				if (currentGame.FindHints().Count > 0)
				{
					cachedHint = null;
					hintTimer = 0f;

					match3GridState = Match3GridState.WaitingForUserInput;
				}
				else
				{
					ShuffleGrid();
					match3GridState = Match3GridState.Shuffle;

					if (Shuffle != null)
					{
						Shuffle();
					}
					HasDoneMatchCheck = false;    // Run the check again after the Shuffle..
				}
			}
			else if (match3GridState == Match3GridState.ResolvingUserInput)
			{
				SweetDebug.Assert(!haveActiveTiles, string.Empty);
				if (MoveComplete != null)
				{
					MoveComplete();
				}
				match3GridState = Match3GridState.ResolvingComputerInput;
				HasDoneMatchCheck = false;    // Run the check again..
			}
			else if (match3GridState == Match3GridState.ResolvingComputerInput)
			{
				match3GridState = Match3GridState.Resolved;
				if (RoundComplete != null)
				{
					RoundComplete();
				}
				HasDoneMatchCheck = false;    // Run the check again.
			}
			else if (match3GridState == Match3GridState.Shuffle)
			{
				match3GridState = Match3GridState.Resolved;
				HasDoneMatchCheck = false;
			}
		}
	}

	/// <summary>
	/// Resets the animation of every object that HintEffect.BuildHintEffect put into
	/// curHintAnimatedObjects, then empties that list for the next hint.
	/// </summary>
	public void DestroyCurrentHint()
	{
		Destroy(curHint);
		foreach (M3BaseObject o in curHintAnimatedObjects)
		{
			o.GraphicsAnimation(CandyAnimator.AnimationType.None);
		}
		curHintAnimatedObjects.Clear();
	}

    public bool IsRoundComplete()
    {
        return match3GridState == Match3GridState.Resolved || match3GridState == Match3GridState.Shuffle;
    }

	#region GridStuff
	//
	//		Grid Related.
	//

	/// <summary>
	/// Return true if the grid has changed.
	/// </summary>
	/// <returns></returns>
	private bool TryFill()
	{
	    // The filler's result is true while it is still changing the grid, which keeps
	    // isResolvingFill set.
	    bool isResolving = gridFiller.Fill(this, currentGame.GetGenerator());
        return isResolving;
	}

	/// <summary>
	/// Calls DelayedDestruct on every object flagged ScheduledForDestruct and reports whether any
	/// were found.
	/// </summary>
	private bool DestructDelayed()
	{
		bool didSomething = false;
		for (int x = 0; x < grid.Length; x++)
		{
			for (int y = 0; y < grid[x].Length; y++)
			{
				M3BaseTile t = grid[x][y];
				if (t.currentObject != null && t.currentObject.ScheduledForDestruct)
				{
					t.currentObject.DelayedDestruct();
					didSomething = true;
				}
			}
		}
		return didSomething;
	}

	/// <summary>
	/// Maps a cell to local space. For example, with TileSize 20, cell (2, 1) gives (50, -10,
	/// 0.01). z rises by 0.01 per column and falls per row, so tiles further right and higher up
	/// get a slightly larger z.
	/// </summary>
	public Vector3 GetPositionFromGrid(int gridX, int gridY)
	{
		Vector3 gridPosition = new Vector3(TileSize / 2 + gridX * TileSize, TileSize / 2 - gridY * TileSize, gridX * 0.01f - gridY * 0.01f);		
		return gridPosition;
	}

	public Vector3 GetPositionFromTile(M3BaseTile tile)
	{
		return GetPositionFromGrid(tile.gridX, tile.gridY);
	}
    
	/// <summary>
	/// Recursion depth of the current ShuffleGrid call chain; reset once the outermost call
	/// returns.
	/// </summary>
	private int shuffleAttempts;

	/// <summary>
	/// Collects every shuffle-eligible object and randomises the list. It then refills the eligible
	/// tiles column by column, preferring for each tile the first remaining object that creates no
	/// match there. If the result has no hint or still contains a match, it reshuffles, up to as
	/// many times as there are objects.
	/// </summary>
	public void ShuffleGrid(bool dontAnimate = false)
	{
		List<M3BaseObject> tmp = new List<M3BaseObject>();

		//First collect all current objects
		for (int i = 0; i < grid.Length; i++)
		{
			for (int j = 0; j < grid[i].Length; j++)
			{
				M3BaseTile tile = grid[i][j];
				if (AllowShuffle(tile))
				{
					tmp.Add(tile.currentObject);
				}
			}
		}
		tmp.Shuffle();

		//Fill grid with objects shuffled..
		int objCounter = 0;
		for (int i = 0; i < grid.Length; i++)
		{
			for (int j = 0; j < grid[i].Length; j++)
			{
				if (objCounter >= tmp.Count)
					break;

				if (!AllowShuffle(grid[i][j]))
				{
					continue;
				}

                // Try to find an object that doesnt cause match.
				//
				int tryCounter = objCounter;
				
				// Randomly try find a better suited object if it makes match
				while (!CanAddWithoutCausingMatch(grid, i, j, tmp[tryCounter]))
				{
					tryCounter++;
					if (tryCounter >= tmp.Count)
						break;
				}
				// If no remaining object avoids a match, the object at objCounter is used anyway;
				// otherwise the suitable one is swapped into that slot so it is consumed next.
				if (tryCounter != objCounter && tryCounter < tmp.Count)
				{
					M3BaseObject q = tmp[objCounter];
					tmp[objCounter] = tmp[tryCounter];
					tmp[tryCounter] = q;
				}
                // Tile not allowing object will be "skipped"
                AssignTile(grid[i][j], tmp[objCounter], dontAnimate ? AssignAction.NONE : AssignAction.SHUFFLE, 0.75f);
				objCounter++;
			}
		}

		// The dry-run match check leaves gotMatched flags untouched, so this retry test does not
		// disturb the board.
		if ((currentGame.FindHints().Count == 0 || RunMatchCheck(true)) && shuffleAttempts < tmp.Count)
		{
			shuffleAttempts++;
			ShuffleGrid(dontAnimate);
		}
		shuffleAttempts = 0;
	}

	/// <summary>
	/// Temporarily links obj and the tile both ways, runs a dry-run HasMatch and restores both
	/// links, so the grid ends unchanged whatever the result.
	/// </summary>
	bool CanAddWithoutCausingMatch(M3BaseTile[][] grid, int x, int y, M3BaseObject obj)
	{
		bool result = false;
		M3BaseObject tmp = grid[x][y].currentObject;
		grid[x][y].currentObject = obj;
		M3BaseTile original = obj.currentTile;
		obj.currentTile = grid[x][y];
		result = (HasMatch(grid, grid[x][y], currentGameMode.MIN_MATCHES(), true).Count == 0);
		grid[x][y].currentObject = tmp;
		obj.currentTile = original;
		return result;
	}

	/// <summary>
	/// Tiles that are empty, refuse objects or are locked stay put, and so do objects that are not
	/// shufflable or cannot swipe in both axes.
	/// </summary>
	private bool AllowShuffle(M3BaseTile tile)
	{
		if (tile.currentObject == null)
			return false;
		if (!tile.AllowsObjects())
			return false;
		if (!tile.currentObject.allowShuffle)
			return false;
		if (!tile.currentObject.allowHorizontalSwipe || !tile.currentObject.allowVerticalSwipe)
			return false;
		if (tile.IsLocked)
			return false;
		return true;
	}

	/// <summary>
	/// Returns true if there was a match..
	/// </summary>
	/// <returns></returns>
	public bool RunMatchCheck(bool dryRun = false)
	{
		// Stops at the first tile that yields a match, so only one match group is handled per
		// call; Update repeats it each frame while matches keep appearing. Outside a dry run,
		// GotMatch must have a subscriber.
		for (int i = 0; i < grid.Length; i++)
		{
			for (int j = 0; j < grid[i].Length; j++)
			{
				List<M3BaseTile> matches = HasMatch(grid, grid[i][j], currentGameMode.MIN_MATCHES(), dryRun);
				if (matches.Count > 0)
				{
					if (!dryRun)
						GotMatch(lastDirection, matches);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Reused buffer: each GetMatchesOnX call clears it, so a returned list is only valid until the
	/// next call.
	/// </summary>
	List<M3BaseTile> xmatches = new List<M3BaseTile>(10);
	/// <summary>
	/// Walks right and then left from t, stopping at the first tile that fails the colour test, is
	/// already in matches or is already matched. It returns null when fewer than minMatches - 1
	/// neighbours are found. For example, with minMatches 3, two matching neighbours on the row are
	/// enough.
	/// </summary>
	private List<M3BaseTile> GetMatchesOnX(M3BaseTile[][] grid, M3BaseTile t, int minMatches, List<M3BaseTile> matches)
	{
		xmatches.Clear();

		for (int i = t.gridX + 1; i < grid.Length; i++)
		{
			if (t.currentObject.MatchesColor(grid[i][t.gridY].currentObject) && !matches.Contains(grid[i][t.gridY]) && !grid[i][t.gridY].currentObject.gotMatched && !xmatches.Contains(grid[i][t.gridY]))
				xmatches.Add(grid[i][t.gridY]);
			else
				break;
		}
		for (int i = t.gridX - 1; i >= 0; i--)
		{
			if (t.currentObject.MatchesColor(grid[i][t.gridY].currentObject) && !matches.Contains(grid[i][t.gridY]) && !grid[i][t.gridY].currentObject.gotMatched && !xmatches.Contains(grid[i][t.gridY]))
				xmatches.Add(grid[i][t.gridY]);
			else
				break;
		}
        if (xmatches.Count < minMatches - 1)
            return null;
		return xmatches;
	}

	List<M3BaseTile> ymatches = new List<M3BaseTile>(10);
	/// <summary>
	/// Same scan as GetMatchesOnX along the column, using its own reused buffer.
	/// </summary>
	private List<M3BaseTile> GetMatchesOnY(M3BaseTile[][] grid, M3BaseTile t, int minMatches, List<M3BaseTile> matches)
	{
		ymatches.Clear();
        for (int i = t.gridY + 1; i < grid[t.gridX].Length; i++)
        {
            if (t.currentObject.MatchesColor(grid[t.gridX][i].currentObject) && !matches.Contains(grid[t.gridX][i]) && !grid[t.gridX][i].currentObject.gotMatched && !ymatches.Contains(grid[t.gridX][i]))
                ymatches.Add(grid[t.gridX][i]);
            else
                break;
        }
        for (int i = t.gridY - 1; i >= 0; i--)
        {
            if (t.currentObject.MatchesColor(grid[t.gridX][i].currentObject) && !matches.Contains(grid[t.gridX][i]) && !grid[t.gridX][i].currentObject.gotMatched && !ymatches.Contains(grid[t.gridX][i]))
                ymatches.Add(grid[t.gridX][i]);
            else
                break;
        }
        if (ymatches.Count < minMatches - 1)
            return null;
        return ymatches;
	}

    /// <summary>
    /// Shared result buffer: the list HasMatch returns on a match is this one and is cleared on the
    /// next call, so callers that keep it must copy it.
    /// </summary>
    List<M3BaseTile> newMatches = new List<M3BaseTile>(20);
	/// <summary>
	/// Finds a straight line through t and extends it with the first crossing line from any of its
	/// members, giving L and T shapes. For example, reds at (2,5), (3,5) and (4,5) with t at (3,5)
	/// give a row of three. Then (4,6) and (4,7) red would add a column through (4,5). Outside a
	/// dry run, matched unlocked objects are flagged gotMatched, which excludes them from later
	/// scans.
	/// </summary>
	public List<M3BaseTile> HasMatch(M3BaseTile[][] grid, M3BaseTile t, int minMatches, bool dryRun = false)
	{
		if (t.currentObject == null || t.currentObject.color == M3Color.NONE || t.currentObject.gotMatched)
		{
            return new List<M3BaseTile>();
		}
        newMatches.Clear();
		List<M3BaseTile> xmatches = GetMatchesOnX(grid, t, minMatches, newMatches);

		if (xmatches != null)
		{
			xmatches.Add(t);
	        newMatches.AddRange(xmatches);
            // Safe to iterate xmatches here: GetMatchesOnY clears only ymatches. Tiles already in
            // newMatches are excluded, so the crossing line adds only new tiles.
            foreach (var m in xmatches)
            {
                var ymatches = GetMatchesOnY(grid, m, minMatches, newMatches);
                if (ymatches != null)
                {
                    newMatches.AddRange(ymatches);
                    break;
                }
            }
		}
		else
		{
			// Without a row match, the column is tried first and then extended with a crossing row
			// in the same way.
			List<M3BaseTile> ymatches = GetMatchesOnY(grid, t, minMatches, newMatches);
			if (ymatches != null)
			{
				ymatches.Add(t);
                newMatches.AddRange(ymatches);
			    foreach (var m in ymatches)
			    {
                    var matches = GetMatchesOnX(grid, m, minMatches, newMatches);
                    if (matches != null)
                    {
                        newMatches.AddRange(matches);
                        break;
                    }
                }
			}
		}

		// Mark objects as matched..
        if (newMatches.Count > 0 && !dryRun)
        {
            // Locked tiles count toward the match but their objects are not flagged.
            foreach (var match in newMatches)
            {
                if (!match.IsLocked)
                {
                    match.currentObject.gotMatched = true;
                }
            }
        }
        if (!dryRun)
        {
		    foreach (var m in newMatches)
		    {
		    	if(!m.IsLocked)
		        	m.currentObject.gotMatched = true;
		    }
        }

        return newMatches;
	}

	/// <summary>
	/// True only for orthogonal neighbours: (2,3) and (3,3) are adjacent, (2,3) and (3,4) are not.
	/// </summary>
	public bool IsAdjacent(M3BaseTile t1, M3BaseTile t2)
	{
		if ((t1.gridX - 1 == t2.gridX || t1.gridX + 1 == t2.gridX) && t1.gridY == t2.gridY)
			return true;

		if ((t1.gridY - 1 == t2.gridY || t1.gridY + 1 == t2.gridY) && t1.gridX == t2.gridX)
			return true;

		return false;
	}

	/// <summary>
	/// Turns a drag from t into a switch with its neighbour, returning false at the board edge.
	/// </summary>
	public bool SwipeTile(M3BaseTile t, DragDirection d)
	{
		AllowIlligalSwitch = false;
		// In debug builds, holding Left Shift lets a switch stand without a match.
		if(Debug.isDebugBuild)
			AllowIlligalSwitch = Input.GetKey(KeyCode.LeftShift);
		
		int tx = t.gridX;
		int ty = t.gridY;
		switch (d)
		{
			case DragDirection.RIGHT:
				if (t.gridX >= MaxX - 1)
				{
					return false;
				}
				tx += 1;
				break;
			case DragDirection.LEFT:
				if (t.gridX <= 0)
				{
					return false;
				}
				tx -= 1;
				break;
			// UP lowers gridY because row 0 is the top row.
			case DragDirection.UP:
				if (t.gridY <= 0)
				{
					return false;
				}
				ty -= 1;
				break;
			case DragDirection.DOWN:
				if (t.gridY >= MaxY - 1)
				{
					return false;
				}
				ty += 1;
				break;
		}
		lastDirection = d;
		return SwitchObjects(t, grid[tx][ty], d, AllowIlligalSwitch);
	}
	
	/// <summary>
	/// Links object and tile both ways but does not clear the object's previous tile; swaps rely on
	/// both tiles being reassigned. A null object just empties t.
	/// </summary>
	public void AssignTile(M3BaseTile t, M3BaseObject o, AssignAction action = AssignAction.DRAG, float duration = 0.5f)
	{
		t.currentObject = o;
		if (o == null)
		{
			return;
		}
		M3BaseTile currentTile = o.currentTile;
		o.currentTile = t;

		// NONE places the object at once and runs both assignment callbacks; any other action
		// hands the move from the old tile to the animation handler.
		if (action == AssignAction.NONE)
		{
			t.ObjectAssignedToTile(o);
			o.AssignedToTile();
			o.transform.localPosition = GetPositionFromTile(t);
		}
		else
		{
			animationHandler.Move(o, currentTile, t, action, duration);
		}
	}

	/// <summary>
	/// Puts the underlying tile, or a new standard tile when there is none, into the removed tile's
	/// cell. It carries over the object and relinks it. A pending spawn moves over only when the
	/// cell has no object.
	/// </summary>
	public void TileRemoved(M3BaseTile removedTile, M3BaseTile underlyingTile)
	{
		int gridX = removedTile.gridX;
		int gridY = removedTile.gridY;
        if (underlyingTile)
        {
            grid[gridX][gridY] = underlyingTile;
            underlyingTile.currentObject = removedTile.currentObject;
            if (underlyingTile.currentObject == null && removedTile.scheduledToSpawn != null)
            {
                underlyingTile.scheduledToSpawn = removedTile.scheduledToSpawn;
                removedTile.scheduledToSpawn = null;
            }
            if(underlyingTile.currentObject != null)
                underlyingTile.currentObject.currentTile = underlyingTile;
        }
        else
        {
            grid[gridX][gridY] = M3BaseTile.CreateStandard(gridX, gridY);
            grid[gridX][gridY].currentObject = removedTile.currentObject;
            if (grid[gridX][gridY].currentObject == null && removedTile.scheduledToSpawn != null)
            {
                grid[gridX][gridY].scheduledToSpawn = removedTile.scheduledToSpawn;
                removedTile.scheduledToSpawn = null;
            }
            if(grid[gridX][gridY].currentObject != null)
                grid[gridX][gridY].currentObject.currentTile = grid[gridX][gridY];
        }

		if (TileDestroyed != null)
		{
			TileDestroyed(removedTile);
		}
	}

	/// <summary>
	/// Animate switch between two grid tiles
	/// </summary>
	/// <param name="t1">The dragged from tile</param>
	/// <param name="t2">The dragged to tile</param>
	/// <param name="dragDirection">The direction dragged</param>
	/// <returns></returns>
	public bool SwitchObjects(M3BaseTile t1, M3BaseTile t2, DragDirection dragDirection, bool allowIlligalSwitch = false)
	{
		// Guards are checked in order: tiles that accept objects, both objects present, swipe
		// allowed, neither tile locked, and nothing moving. Any failure returns false without
		// touching the board.
		M3BaseObject o1 = t1.currentObject;
		M3BaseObject o2 = t2.currentObject;

        if (!t1.AllowsObjects() || !t2.AllowsObjects())
        {
            return false;
        }

        if (o1 == null || o2 == null)
        {
            return false;
        }

		if (!o1.AllowSwipe(dragDirection) || !o2.AllowSwipe(dragDirection))
		{
			return false;
		}

		if (t1.IsLocked || t2.IsLocked)
		{
			return false;
		}

		if(Instance.GridActive())
		{
			return false;
		}

		CBAudioManager.Instance.PlaySound("ingame_swipe", t1.transform.position);

		bool result = false;
		// A swap the game accepts counts as a move immediately. Otherwise the objects are swapped
		// visually and the tiles are tested for a match.
		bool legalSwitch = currentGame.SwapTiles(t1, t2);

		if (legalSwitch)
		{
		    MakeMove();

		    result = true;
		}
		else
		{
 			// Both tiles are reassigned before the dry-run checks, since HasMatch reads the new
 			// placement.
 			AssignTile(t1, o2, AssignAction.DRAG, 0.5f);
			AssignTile(t2, o1, AssignAction.DRAG, 0.5f);

			o1.SetFrontDepth();
			o2.SetBehindDepth();

			bool matchFound1 = (HasMatch(grid, t1, currentGameMode.MIN_MATCHES(), true).Count > 0);
			bool matchFound2 = (HasMatch(grid, t2, currentGameMode.MIN_MATCHES(), true).Count > 0);

			// No match and no override: the coroutine animates the objects back once the swap
			// finishes.
			if (!matchFound1 && !matchFound2 && !allowIlligalSwitch)
			{
				StartCoroutine(InValidSwitch(t1, t2));
			}
			else if (!matchFound1 && !matchFound2)
			{
				// With the override but no match, the swap stays without starting a move, so
				// PlayerMove reports false.
				o1.AssignedToTile();
				o2.AssignedToTile();
				o1.currentTile.ObjectAssignedToTile(o1);
				o2.currentTile.ObjectAssignedToTile(o2);
			}
			else
			{
				o1.AssignedToTile();
				o2.AssignedToTile();
				o1.currentTile.ObjectAssignedToTile(o1);
				o2.currentTile.ObjectAssignedToTile(o2);
				
				// Do computer move stuffs
				MakeMove();
				result = true;
			}
		}

		// Reports whether the switch became a move; the method itself returns true whenever the
		// guards passed.
		if (PlayerMove != null)
		{
			PlayerMove(t1, t2, result);
		}
        return true;
	}

	public IEnumerator InValidSwitch(M3BaseTile from, M3BaseTile to)
	{
		// Waiting to the end of the frame gives the forward move a frame before GridActive is
		// polled. The objects are then sent back to their original tiles.
		yield return new WaitForEndOfFrame();

		while (GridActive())
		{
			yield return null;
		}

		M3BaseObject obj1 = from.currentObject;
		M3BaseObject obj2 = to.currentObject;

		obj2.SetBehindDepth();
		obj1.SetFrontDepth();

		CBAudioManager.Instance.PlaySound("ingame_nomatch", to.transform.position);

	    Instance.AssignTile(to, obj1, AssignAction.DRAG, 0.5f);
	    Instance.AssignTile(from, obj2, AssignAction.DRAG, 0.5f);
	}

	/// <summary>
	/// Find out if any tile is active.. Active means it is moving somehow and all other need to wait.
	/// </summary>
	/// <returns>true if we have atleast one tile that is active.</returns>
	public bool GridActive()
	{
		// Stops at the first active object; the result is also stored in isGridActive.
		for (int x = 0; x < grid.Length; x++)
		{
			for (int y = 0; y < grid[x].Length; y++)
			{
				if (grid[x][y].currentObject == null)
					continue;
				if (grid[x][y].currentObject.IsActive)
				{
					isGridActive = true;
					return true;
				}
			}
		}
		isGridActive = false;
		return false;
	}

	/// <summary>
	/// Input is accepted only while waiting for input and nothing is moving.
	/// </summary>
	public bool UserInputAllowed()
	{
		return match3GridState == Match3GridState.WaitingForUserInput && !GridActive();
	}

	#endregion

	#region M3Main

	private void OnLevelWasLoaded()
	{
		BridgeHelper.ClearData();
	}
	
	
	/// <summary>
	/// Only valid while waiting for input; it reopens the settle pass so Update walks the move
	/// through the resolve states.
	/// </summary>
	public void MakeMove()
	{
        SweetDebug.Assert(match3GridState == Match3GridState.WaitingForUserInput, string.Format("Called MakeMove() when state == {0}", match3GridState));
		match3GridState = Match3GridState.ResolvingUserInput;
        HasDoneMatchCheck = false;
        if (NewMove != null)
            NewMove();
	}

	/// <summary>
	/// After the grid settles, Update moves BoosterUsed to ResolvingUserInput.
	/// </summary>
	public void UseBoost()
	{
        SweetDebug.Assert(match3GridState == Match3GridState.WaitingForUserInput, string.Format("Called UseBoost() when state == {0}", match3GridState));
		match3GridState = Match3GridState.BoosterUsed;
		HasDoneMatchCheck = false;
	}
	
	public Match3GridState lastState;

	/// <summary>
	/// A second pause keeps the state saved by the first, so unpausing restores the state from
	/// before any pause.
	/// </summary>
	public void PauseGame()
	{
		if (match3GridState == Match3GridState.Paused)
			return;
		lastState = match3GridState;
		match3GridState = Match3GridState.Paused;
	}
	
	/// <summary>
	/// Restores the saved state and reopens the settle pass so the board is re-examined.
	/// </summary>
	public void UnPauseGame()
	{
		match3GridState = lastState;
		HasDoneMatchCheck = false;
	}
	
	/// <summary>
	/// Reloads the current scene with the JSON held in static fields. loadFromEditor stays true, so
	/// later reloads in this session also use it.
	/// </summary>
	public void LoadLevelBritetra(string json)
	{
		editorJson = json;
		loadFromEditor = true;
		Application.LoadLevel(Application.loadedLevel);
	}

	/// <summary>
	/// Starting in Resolved makes the first settled pass check for hints, then either wait for
	/// input or shuffle.
	/// </summary>
	public void StartGame()
	{
		match3GridState = Match3GridState.Resolved;
		HasDoneMatchCheck = false;
		if (GameStarted != null)
		{
			GameStarted();
		}
	}

	/// <summary>
	/// All tiles get their borders in a first pass before any tile gets its corners in a second
	/// pass.
	/// </summary>
	internal void CreateBorders()
	{
		foreach (BaseTile t in tilesContainer.GetComponentsInChildren<BaseTile>())
		{
			t.SetBorders();
		}
		foreach (BaseTile t in tilesContainer.GetComponentsInChildren<BaseTile>())
		{
			t.SetCorners();
		}
	}

	public bool IsPaused()
	{
		return match3GridState == Match3GridState.Paused;
	}

    #endregion
    #region internal_fields
    public M3Input GridInput
    {
        // Fetched from this object on every access.
        get { return gameObject.GetComponent<M3Input>(); }
    }

    public Match3GridState match3GridState;          //Grid status
    private IM3GridFiller gridFiller;

    private int test = 0;
    public bool isLoaded = false;

    GameObject curHint;
    private float prevGlisteningTime;

    /// <summary>
    /// Any assignment, even to the same value, clears HasDoneMatchCheck. While the count is above
    /// zero, Update settles but does not advance the state.
    /// </summary>
    public int GridActions
    {
        get { return gridActions; }
        set
        {
            HasDoneMatchCheck = false;
            gridActions = value;
        }
    }

    private bool backFunctionalityDisabled;

    /// <summary>
    /// End game, like a failed game, disables the Escape pause after notifying subscribers.
    /// </summary>
    public void EndGameInitiated()
    {
        if (EndGameStarted != null)
        {
            EndGameStarted();
        }

        OnDisableBackFunctionality();
    }

    public void FailedGameInitiated()
    {
        if (FailedGameStarted != null)
        {
            FailedGameStarted();
        }

        OnDisableBackFunctionality();
    }

    /// <summary>
    /// Blocks the Escape pause in Update until OnEnableBackFunctionality runs.
    /// </summary>
    public void OnDisableBackFunctionality()
    {
        backFunctionalityDisabled = true;
    }

    public void OnEnableBackFunctionality()
    {
        backFunctionalityDisabled = false;
    }
    #endregion
}

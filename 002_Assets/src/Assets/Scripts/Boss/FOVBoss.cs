/*
 * Runs a boss that sits on two adjacent BossTile cells and watches the straight line of grid cells
 * beyond them. Start subscribes it to grid events. A legal swap seen in that line queues an attack
 * that, after the move, places a lock tile or a bandit; an illegal swap or a match seen there only
 * makes it suspicious. Destroyed objects of its dangerous colors fly to its avatar and cost
 * health. Every PositionSwitchRate moves it teleports to a pair FindNextPosition chose in advance.
 * The handlers depend on the tiles, view and avatar that Init sets up.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using Facebook.MiniJSON;

public class FOVBoss : MonoBehaviour, IBoss
{
	#region Public Vars

	public BossType BossType;

	public Transform Light;
	public Transform LightHolder;
	public Transform BubbleContainer;
	public Transform ObjectContainer;
	public Animator Animator;

	public GameObject NextPositionMarkA;
	public GameObject NextPositionMarkB;

	/// <summary>
	/// Number of player moves the boss stays in one place; each teleport resets nextPositionSwitch
	/// to this value.
	/// </summary>
	public int PositionSwitchRate = 5;
	/// <summary>
	/// Countdown of moves left before the next teleport, decremented in OnMoveComplete while not
	/// stunned.
	/// </summary>
	public int nextPositionSwitch;
	#endregion

	#region Public IBoss spec
	public string Name { get; set; }
	
	public int MaxHealth { get; set; }
	public int CurrentHealth { get; private set; }
	
	public List<M3Color> DangerousColors { get; set; }
	
	public GameObject Exclamation { get; set; }
	public GameObject Question { get; set; }
	
	public CandyKing candyKing { get; set; }
	#endregion

	#region Locals
	
	/// <summary>
	/// Grid cells lit by the lantern; a swap or match touching any of them is noticed. Rebuilt by
	/// NewFieldOfView.
	/// </summary>
	public List<M3BaseTile> FieldOfView = new List<M3BaseTile>();
	
	/// <summary>
	/// Flipped on each FindNextPosition call, so the pair orientation alternates between vertical
	/// and horizontal when both kinds exist.
	/// </summary>
	protected bool tryNextVertical = false;

	/// <summary>
	/// Pair chosen in advance for the next teleport; the next-position markers are placed over it.
	/// </summary>
	protected BossTile nextTileA;
	protected BossTile nextTileB;

	protected BossTile currentTileA;
	protected BossTile currentTileB;

	/// <summary>
	/// Wrapped in a class so DetermineNextLookDirection can write the chosen direction into the
	/// instance it is given.
	/// </summary>
	protected LookDirectionContainer nextLookDirection = new LookDirectionContainer(){ Direction = LookDirection.Down };
	protected LookDirectionContainer currentLookDirection = new LookDirectionContainer(){ Direction = LookDirection.Down};

	//Spawning info
	protected bool queueSpawn = false;
	/// <summary>
	/// When set, OnAttackAnimationComplete targets this tile instead of a random one; cleared after
	/// each spawn.
	/// </summary>
	protected M3BaseTile overrideSpawnTile = null;

	// State
	protected bool stunned = false;

	/// <summary>
	/// Extra delay added to each damage effect, so several effects in one cascade arrive 0.1 s
	/// apart; reset on each hit.
	/// </summary>
	float curDelayMod = 0f;
	/// <summary>
	/// True from a stun until the next player move, so hits landing in the stunning turn do not end
	/// the stun.
	/// </summary>
	protected bool stunnedThisTurn;
	/// <summary>
	/// Target picked by OnAttackAnimationComplete and used by SpawnTile once the spit effect lands.
	/// </summary>
	M3BaseTile tileToSpawn = null;
	#endregion

	public enum LookDirection
	{
		Up = 0,
		Down,
		Left,
		Right
	}

	/// <summary>
	/// Transform moved between tile pairs; Init falls back to this object's own transform.
	/// </summary>
	public Transform BaseTransform;

    /// <summary>
    /// Sets health and the countdown, then places the boss. FindNextPosition picks a pair, and
    /// SetNewPosition moves there and picks the following pair, so both current and next tiles are
    /// set. Also wires the avatar's attack and lantern-move callbacks.
    /// </summary>
    public void Init() 
	{
		if(!BaseTransform)
		{
			BaseTransform = transform;
		}

		CurrentHealth = MaxHealth;
		nextPositionSwitch = PositionSwitchRate;
		FindNextPosition();
		SetNewPosition(true);

		GameObject bossModel = UIIngame.Instance.AvatarPanel.Boss;
		candyKing = bossModel.GetComponent<CandyKing>();
        candyKing.AttackAction = new Action(OnAttackAnimationComplete);
        candyKing.MoveLanternAction = new Action(OnMoveLanternAnimationComplete);
        candyKing.anim = candyKing.GetComponent<Animator>();
	}
	
	public void GameStarted() {}

	/// <summary>
	/// Hooks the boss into grid events; the handlers rely on the state Init sets.
	/// </summary>
	private void Start () 
	{
		CurrentHealth = MaxHealth;
		Match3Grid.Instance.PlayerMove += OnPlayerMove;
		Match3Grid.Instance.MoveComplete += OnMoveComplete;
		Match3Grid.Instance.TileDestroyed += OnTileDestroyed;
		Match3Grid.Instance.GotMatch += OnGotMatch;
		Match3Grid.Instance.ObjectDestroyed += OnObjectDestroyed;
		CBAudioManager.Instance.PlaySound("ingame_boss-presented");
	}

	/// <summary>
	/// A destroyed object of a dangerous color with a non-negative score modifier sends damage
	/// effects to the avatar: five for a CandyBag, one otherwise. Each effect raises GridActions
	/// and OnBossHit lowers it on arrival, so the grid waits for every hit to land.
	/// </summary>
	protected virtual void OnObjectDestroyed(M3BaseObject o, float scoremodifier)
	{
		if(CurrentHealth <= 0) return;
		if (Match3Grid.Instance.IsRoundComplete())
		{
			return;
		}
		if(DangerousColors.Contains(o.color) && scoremodifier >= 0f)
		{
            Vector3 dir = (o.transform.position - BaseTransform.position).normalized;
			
            // Random point between (0, 0.23) and (0.03, 0.35), passed to the effect as its menu
            // position.
            Vector2 menuPos = Vector2.Lerp(new Vector2(0f, 0.23f), new Vector2(0.03f, 0.35f), UnityEngine.Random.value);
			float tmp = dir.y;
			dir.y = dir.x;
			dir.x = tmp * -1;
			int numEffects = o is CandyBag ? 5 : 1;
			for (int i = 0; i < numEffects; ++i) {
				Match3Grid.Instance.GridActions++;
				EffectsHelper.Instance.CollectEffect(o, "effects/BossDamageObj", 
                                                 UIIngame.Instance.AvatarPosition, menuPos,
                                                 0.6f + curDelayMod, true, OnBossHit);
				curDelayMod += 0.1f;
			}
		}
	}

	/// <summary>
	/// Called once per arriving effect, so a CandyBag costs five health. The boss runs away only
	/// when health is at or below zero and the score has reached the first target score. Otherwise
	/// a hit ends a stun from an earlier turn, plays the hit reaction if the avatar is idle, and
	/// sets Hurt at a fifth of max health by integer division (MaxHealth 12 gives 2).
	/// </summary>
	public virtual void OnBossHit(M3Color c)
	{
		CurrentHealth--;
		Animator a = candyKing.GetComponent<Animator>();
		curDelayMod = 0;
		PlayHitSound();
		if(CurrentHealth <= 0 && CandyBanditGame.Instance.CurrentScore >= Match3Grid.Instance.currentLevel.TargetScore.First)
		{
			CurrentHealth = 0;	// Ensure protection against health below zero..
			StartCoroutine(RunCoroutine());
		}
		else
		{
			if(stunned && !stunnedThisTurn)
			{
				stunned = false;
				a.SetBool("Stunned", false);
				StartCoroutine(ReturnLanternCoroutine());
			}
			if(a.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
			{
				a.SetTrigger("WasHit");
			}
			
			if(CurrentHealth <= MaxHealth/5)
			{
				a.SetBool("Hurt", true);
			}
		}
		UIIngame.Instance.UIBosses.SetHealth(CurrentHealth, MaxHealth);
		// Balances the increment made for this effect in OnObjectDestroyed.
		Match3Grid.Instance.GridActions--;
	}
	
	/// <summary>
	/// Waits 0.5 s, makes the avatar run and hides the lantern light. It then plays the damage
	/// animation on the lantern unless its current clip is already destroy.
	/// </summary>
	protected IEnumerator RunCoroutine()
	{
		yield return new WaitForSeconds(0.5f);
		Animator bossAnimator = candyKing.GetComponent<Animator>();
		bossAnimator.SetTrigger("Run");
		Light.gameObject.SetActive(false);

		if (Animator.GetCurrentAnimationClipState (0).Length<1 || Animator.GetCurrentAnimationClipState (0) [0].clip.name != "destroy") {
			Animator.SetTrigger ("damage");
		}
		CBAudioManager.Instance.PlaySound("boss_runningaway");
	}

	/// <summary>
	/// Brings the lantern back and relights it 0.6 s after the hit that ended a stun.
	/// </summary>
	protected virtual IEnumerator ReturnLanternCoroutine()
	{
		yield return new WaitForSeconds(0.6f);
		Animator.SetTrigger("return");
		Light.gameObject.SetActive(true);
	}

	float lastHitSound = 0;
	/// <summary>
	/// Limits hit sounds to one per two seconds; Random.Range with ints excludes 6, so one of five
	/// clips plays.
	/// </summary>
	protected void PlayHitSound()
	{
		if(lastHitSound > Time.time - 2f) return;
		lastHitSound = Time.time;

		CBAudioManager.Instance.PlaySound("ingame_boss-hit_" + UnityEngine.Random.Range (1,6));
	}

	/// <summary>
	/// While the lantern is shown, each matched tile inside the field of view makes the boss
	/// suspicious. Swaps are handled separately by OnPlayerMove.
	/// </summary>
	protected virtual void OnGotMatch( DragDirection lastDirection, List<M3BaseTile> matches )
	{
		if(!ObjectContainer.gameObject.activeSelf) return;
		for(int i = 0; i < matches.Count; ++i)
		{
			if(FieldOfView.Contains(matches[i]))
			{
				DoSuspectAction (matches[i]);
			}
		}
	}

	/// <summary>
	/// When a watched tile is removed, the view is rebuilt from the current tiles so the list holds
	/// the tiles now in the grid.
	/// </summary>
	protected virtual void OnTileDestroyed( M3BaseTile tileremoved )
	{
		//Check if the match I destroy destroyed one of my own tiles
		if(FieldOfView.Contains(tileremoved))
		{
			NewFieldOfView(currentTileA, currentTileB, currentLookDirection.Direction, Light, LightHolder, BubbleContainer, FieldOfView);
		}
	}

	/// <summary>
	/// Sets lantern, holder and bubble rotations for the direction, then casts one ray from each
	/// boss tile, starting one cell beyond it. Down adds 1 to y, Up subtracts 1, Left subtracts 1
	/// from x and Right adds 1. The longer ray sizes the spotlight.
	/// </summary>
	protected virtual void NewFieldOfView(BossTile tileA, BossTile tileB, LookDirection lookDirection, Transform light, Transform lightHolder, Transform bubbleContainer, List<M3BaseTile> fieldOfView)
	{
		// Cleared first, since AddFOVIteration only appends.
		fieldOfView.Clear();
		int yModLook = 0;
		if(lookDirection == LookDirection.Down) // DOWN == DOWN!
		{
			light.localEulerAngles = Vector3.zero;
			lightHolder.localEulerAngles = Vector3.forward * -90f;
			bubbleContainer.localEulerAngles = Vector3.zero;
			lightHolder.localPosition = new Vector3(-1.3f, -0.2f, 0);
			yModLook = 1;
		}
		else if(lookDirection == LookDirection.Up)
		{
			light.localEulerAngles = Vector3.forward * 180;
			lightHolder.localEulerAngles = Vector3.forward * 90f;
			bubbleContainer.localEulerAngles = Vector3.forward * -90;
			lightHolder.localPosition = new Vector3(1, 0.2f, 0);
			yModLook = -1;
		}
		int xModLook = 0;
		if(lookDirection == LookDirection.Left)
		{
			light.localEulerAngles = Vector3.forward * -90;
			lightHolder.localEulerAngles = Vector3.forward * -90f;
			bubbleContainer.localEulerAngles = Vector3.forward * 30;
			lightHolder.localPosition = new Vector3(-1.3f, -0.2f, 0);
			xModLook = -1;
		}
		else if(lookDirection == LookDirection.Right)
		{
			light.localEulerAngles = Vector3.forward * 90;
			lightHolder.localEulerAngles = Vector3.forward * 90f;
			bubbleContainer.localEulerAngles = Vector3.forward * 0;
			lightHolder.localPosition = new Vector3(1, 0.2f, 0);
			xModLook = 1;
		}

		SweetDebug.Assert(xModLook != 0 || yModLook != 0, "FOV-Boss tried to look in no direction!");

		int iterationsA = 0;
		int iterationsB = 0;

		int x = (tileA.gridX + xModLook);
		int y = (tileA.gridY + yModLook);
		iterationsA = AddFOVIteration(x, y, xModLook, yModLook, fieldOfView);

		x = (tileB.gridX + xModLook);
		y = (tileB.gridY + yModLook);
		iterationsB = AddFOVIteration(x, y, xModLook, yModLook, fieldOfView);

		light.localPosition = Vector3.zero;
		// Counts every cell walked, including cells that allow no objects. Example: a longest ray
		// of 6 cells moves the light 4 units along its local up axis and sets the child's y scale
		// to 12. Rays of 10 or more leave the light at zero and the child scale unchanged.
		int spotLightLength = Mathf.Max(iterationsA, iterationsB);
		if(spotLightLength < 10)
		{
			light.transform.Translate( Vector3.up * (10-spotLightLength));
			Transform child = light.GetChild(0);
			child.localScale = new Vector3(child.localScale.x, spotLightLength *2, child.localScale.z);
		}
	}

	/// <summary>
	/// Walks from (x, y) in steps of (xMod, yMod) until it leaves the grid, appending cells that
	/// allow objects. Returns the step count, which is 0 if the start is already outside.
	/// </summary>
	protected virtual int AddFOVIteration(int x, int y, int xMod, int yMod, List<M3BaseTile> fieldOfView)
	{
		int iterations = 0;
		while(x >= 0 && x < Match3Grid.Instance.MaxX && y >= 0 && y < Match3Grid.Instance.MaxY)
		{
			if(Match3Grid.Instance.grid[x][y].allowObjects)
			{
				fieldOfView.Add(Match3Grid.Instance.grid[x][y]);
			}
			x += xMod;
			y += yMod;
			iterations++;
		}
		
		return iterations;
	}
#region Move

    /// <summary>
    /// Runs once per attack, because the flag guards against both the avatar callback and
    /// AttackAnimationFinishGuard calling it. Bandit bosses target spawner tiles holding a
    /// non-bandit, non-combo object. Other bosses target plain object tiles and skip the hint's
    /// cells when exactly one hint exists. With no target, or while stunned, it releases the grid
    /// action taken in OnMoveComplete. Otherwise the spit effect flies to the tile and
    /// OnAttackEffectFinished completes the attack.
    /// </summary>
    public void OnAttackAnimationComplete()
    {
        if (!attackAnimationRunning) return;
        attackAnimationRunning = false;
        Vector2 menuPos = Vector2.Lerp(new Vector2(1, 0.4f), new Vector2(0.95f, 0.6f), UnityEngine.Random.value);

        List<M3BaseTile> hintTiles = Hint.FindHints().Count == 1 ? Hint.FindHints()[0] : new List<M3BaseTile>();
        List<M3BaseTile> currentTiles = Match3Grid.Instance.grid.ToTileList().Where(t => !hintTiles.Contains(t)).ToList();

        //Find an objecttile in the grid
        List<M3BaseTile> availableTiles =
            (BossType == BossType.Bandit) ?
                Match3Grid.Instance.grid.ToTileList().Where(t => t is BanditSpawner 
			                                                 && t.currentObject != null 
			                                                 && !(t.currentObject is Bandit) 
			                                                 && !t.currentObject.IsComboObject()).ToList()
                                               :
                currentTiles.Where(t => t.allowObjects 
			                            && t.UnderlyingTile == null 
			                            && t.currentObject != null 
			                            && !t.currentObject.IsComboObject()).ToList();

		if (availableTiles.Count == 0 || stunned) {
			Match3Grid.Instance.GridActions--;
			Match3Grid.Instance.HasDoneMatchCheck = false;
			return;
		}

        tileToSpawn = overrideSpawnTile ? overrideSpawnTile : availableTiles[UnityEngine.Random.Range(0, availableTiles.Count)];

		EffectsHelper.Instance.EndGameStarEffect("EndGameStar", UIIngame.Instance.BossCastPosition, 
	                                             tileToSpawn.transform, menuPos, 0.89f, 
	                                             OnAttackEffectFinished, null, "ingame_boss-spit");
	}

	/// <summary>
	/// Spawns on the picked tile, clears the override and the queued attack, and releases the grid
	/// action taken when the attack started.
	/// </summary>
	protected void OnAttackEffectFinished(M3BaseTile tile)
	{
		SpawnTile();
		overrideSpawnTile = null;

		queueSpawn = false;
		Match3Grid.Instance.GridActions--;
		Match3Grid.Instance.HasDoneMatchCheck = false;
	}
	
	/// <summary>
	/// Fallback: if no animation callback ended the attack within one second, it is finished here
	/// so GridActions comes back down.
	/// </summary>
	protected IEnumerator AttackAnimationFinishGuard()
	{
		yield return new WaitForSeconds(1);
		if (attackAnimationRunning) {
			OnAttackAnimationComplete();
		}
	}

	/// <summary>
	/// After each move, starts a queued attack unless the boss is dead or stunned, then counts down
	/// to the next teleport. The markers appear one move ahead, and the lantern move starts when
	/// the count drops below 1. Example with PositionSwitchRate 5: moves bring the count to 4, 3,
	/// 2, then 1 (markers shown), and 0 starts the move.
	/// </summary>
	protected virtual void OnMoveComplete()
	{
        if (!ObjectContainer.gameObject.activeSelf) return;
		if(CurrentHealth <= 0)
		{
			queueSpawn = false;
			return;
		}
		if(stunned)
		{
			queueSpawn = false;
		}
        if (queueSpawn)
        {
			Animator bossAnimator = UIIngame.Instance.AvatarPanel.Boss.GetComponent<Animator>();
            // Held until the attack ends in OnAttackAnimationComplete or OnAttackEffectFinished.
            Match3Grid.Instance.GridActions++;
            bossAnimator.SetFloat("Randomizer", UnityEngine.Random.Range(0f,1f));
	        attackAnimationRunning = true;
            bossAnimator.SetTrigger("Attack");
			StartCoroutine(AttackAnimationFinishGuard());
        }
		candyKing.ToggleQuestion(false); 
		if(!stunned)
			nextPositionSwitch--;
	    MoveCompleteActions(NextPositionMarkA, NextPositionMarkB, nextTileA, nextTileB);
		if(nextPositionSwitch < 1 && !stunned)
		{
			StartCoroutine(MoveLanternCoroutine());
		}
	}

	/// <summary>
	/// Places the markers over the next tiles, offset 8 units along negative z, once one move or
	/// fewer remains.
	/// </summary>
	protected void MoveCompleteActions(GameObject nextMarkA, GameObject nextMarkB, M3BaseTile nTileA, M3BaseTile nTileB)
	{
		if(nextPositionSwitch <= 1 && !stunned)
		{
			nextMarkA.transform.position = Match3Grid.Instance.GetPositionFromTile(nTileA) - (Vector3.forward * 8);
			nextMarkB.transform.position = Match3Grid.Instance.GetPositionFromTile(nTileB) - (Vector3.forward * 8);
			nextMarkA.SetActive(true);
			nextMarkB.SetActive(true);
		}
	}
	    
    /// <summary>
    /// Waits for any running attack to finish, then 0.5 s, and triggers MoveLantern on the avatar.
    /// If no callback completed the move after 0.6 s more, it completes the move itself.
    /// </summary>
    protected IEnumerator MoveLanternCoroutine()
    {
		while (attackAnimationRunning) {
			yield return null;
		}

		yield return new WaitForSeconds(0.5f);
		Animator bossAnimator = UIIngame.Instance.AvatarPanel.Boss.GetComponent<Animator>();
	
		moveLanternAnimationRunning = true;
		bossAnimator.SetTrigger ("MoveLantern");

		yield return new WaitForSeconds(0.6f);

		if (moveLanternAnimationRunning) {
			OnMoveLanternAnimationComplete();
		}
    }

	protected bool attackAnimationRunning = false;
	protected bool moveLanternAnimationRunning = false;

    /// <summary>
    /// Runs once per lantern move: plays the teleport sound, triggers switch on the lantern and
    /// hides the markers. SetNewPosition, which FovBossAnimationRelay.DoTeleport calls, performs
    /// the actual move.
    /// </summary>
    protected virtual void OnMoveLanternAnimationComplete()
    {
		if (!moveLanternAnimationRunning) return;
        moveLanternAnimationRunning = false;
        CBAudioManager.Instance.PlaySound("ingame_boss-teleport");
            Animator.SetTrigger("switch");			
        NextPositionMarkA.SetActive(false);
        NextPositionMarkB.SetActive(false);
    }

	/// <summary>
	/// Chooses the next pair of adjacent BossTiles, and at least one pair must exist. After the
	/// first placement, pairs whose first tile matches any current or next tile are dropped from a
	/// list with more than one entry; if that empties both lists, all pairs are allowed again.
	/// Orientation alternates via tryNextVertical and falls back to vertical pairs when no
	/// horizontal ones exist. Vertical pairs get a Left/Right look, horizontal pairs an Up/Down
	/// look.
	/// </summary>
	protected virtual void FindNextPosition()
	{
		List<M3BaseTile[]> allPossibleVerticalTiles = GetAllPossibleVerticalTiles();
		List<M3BaseTile[]> allPossibleHorizontalTiles = GetAllPossibleHorizontalTiles();
		
		//Remove the 'used Tile pairs' 
		if(currentTileA != null && nextTileA != null)
		{
			if(allPossibleVerticalTiles.Count > 1) 
				allPossibleVerticalTiles = allPossibleVerticalTiles.Where(t => !( ( t[0].gridX == currentTileA.gridX && t[0].gridY == currentTileA.gridY ) 
			                                                                 || ( t[0].gridX == nextTileA.gridX && t[0].gridY == nextTileA.gridY )
																			 || ( t[0].gridX == currentTileB.gridX && t[0].gridY == currentTileB.gridY ) 
			                                                                 || ( t[0].gridX == nextTileB.gridX && t[0].gridY == nextTileB.gridY ))).ToList();
			if(allPossibleHorizontalTiles.Count > 1)
				allPossibleHorizontalTiles = allPossibleHorizontalTiles.Where(t => !( ( t[0].gridX == currentTileA.gridX && t[0].gridY == currentTileA.gridY )
			                                                                     || ( t[0].gridX == nextTileA.gridX && t[0].gridY == nextTileA.gridY )
																				 || ( t[0].gridX == currentTileB.gridX && t[0].gridY == currentTileB.gridY ) 
			                                                                     || ( t[0].gridX == nextTileB.gridX && t[0].gridY == nextTileB.gridY ))).ToList();
			if(allPossibleVerticalTiles.Count == 0 && allPossibleHorizontalTiles.Count == 0)
			{
				allPossibleVerticalTiles = GetAllPossibleVerticalTiles();
				allPossibleHorizontalTiles = GetAllPossibleHorizontalTiles();
			}
		}

		//Determine the direction
		M3BaseTile[] nextTiles;
		// True when a horizontal pair is chosen, meaning the boss will look up or down along y.
		bool verticalLook = false;
		if((tryNextVertical && allPossibleVerticalTiles.Count > 0) || allPossibleHorizontalTiles.Count < 1)
		{
			nextTiles = allPossibleVerticalTiles[UnityEngine.Random.Range(0, allPossibleVerticalTiles.Count)];
		}
		else
		{
			verticalLook = true;
			nextTiles = allPossibleHorizontalTiles[UnityEngine.Random.Range(0, allPossibleHorizontalTiles.Count)];
		}

	    nextTileA = nextTiles[0] as BossTile;
		nextTileB = nextTiles[1] as BossTile;

		DetermineNextLookDirection(verticalLook, nextLookDirection, nextTileA, nextTileB);

		tryNextVertical = !tryNextVertical;
	}
	
	/// <summary>
	/// Pairs of BossTiles stacked in one column, (x, y) with (x, y+1), scanned column by column.
	/// </summary>
	protected List<M3BaseTile[]> GetAllPossibleVerticalTiles()
	{
		List<M3BaseTile[]> twoSeriesTiles = new List<M3BaseTile[]>();
		for(int x = 0; x < Match3Grid.Instance.grid.Length; x ++)
		{
			M3BaseTile[] arr = Match3Grid.Instance.grid[x];
			for(int y = 0; y < arr.Length; y++)
			{
				M3BaseTile t = arr[y];
				if(t is BossTile)
				{	
					if(y < arr.Length - 1 && arr[y+1] is BossTile)
					{
						twoSeriesTiles.Add(new M3BaseTile[]{t, arr[y+1]});
					}
				} 
			}
		}
		return twoSeriesTiles;
	}

	/// <summary>
	/// Pairs of BossTiles side by side in one row, (x, y) with (x+1, y); the right neighbour is
	/// checked only while x is below MaxX - 1.
	/// </summary>
	protected List<M3BaseTile[]> GetAllPossibleHorizontalTiles()
	{
		List<M3BaseTile[]> twoSeriesTiles = new List<M3BaseTile[]>();
		for(int x = 0; x < Match3Grid.Instance.grid.Length; x ++)
		{
			M3BaseTile[] arr = Match3Grid.Instance.grid[x];
			for(int y = 0; y < arr.Length; y++)
			{
				M3BaseTile t = arr[y];
				if(t is BossTile)
				{	
					if(x < Match3Grid.Instance.MaxX - 1 && Match3Grid.Instance.grid[x+1][y] is BossTile)
					{
						twoSeriesTiles.Add(new M3BaseTile[]{t, Match3Grid.Instance.grid[x+1][y]});
					}
				} 
			}
		}
		return twoSeriesTiles;
	}


	/// <summary>
	/// Forced or random settings on the first tile take priority. Otherwise the boss looks toward
	/// the middle: gridY above MaxY/2 looks Up, otherwise Down, with a coin flip when gridY is
	/// exactly half of MaxY. Example with MaxY 8: gridY 4 is random, 5 looks Up and 3 looks Down.
	/// BestFit tiles then turn away from a blocked neighbour.
	/// </summary>
	protected virtual void DetermineNextLookDirection(bool verticalLook, LookDirectionContainer directionContainer, BossTile nextA, BossTile nextB)
	{
		if(verticalLook)
		{
			if(nextA.DirectionDetermination == BossTile.LookDirectionDetermination.ForceUp)
			{
				directionContainer.Direction = LookDirection.Up;
			}
			else if(nextA.DirectionDetermination == BossTile.LookDirectionDetermination.ForceDown)
			{
				directionContainer.Direction = LookDirection.Down;
			}
			else if(nextA.DirectionDetermination == BossTile.LookDirectionDetermination.Random)
			{
				directionContainer.Direction = UnityEngine.Random.value > 0.5 ? LookDirection.Down : LookDirection.Up;
			}
			else if(nextA.gridY == Match3Grid.Instance.MaxY - nextA.gridY)
			{
				directionContainer.Direction = UnityEngine.Random.value > 0.5 ? LookDirection.Down : LookDirection.Up;
			}
			else if (nextA.gridY > Match3Grid.Instance.MaxY / 2) 
			{
				directionContainer.Direction = LookDirection.Up;
			}
			else 
			{	
				directionContainer.Direction = LookDirection.Down;
			}
		}
		else
		{
			if(nextA.DirectionDetermination == BossTile.LookDirectionDetermination.ForceLeft)
			{
				directionContainer.Direction = LookDirection.Left;
			}
			else if(nextA.DirectionDetermination == BossTile.LookDirectionDetermination.ForceRight)
			{
				directionContainer.Direction = LookDirection.Right;
			}
			else if(nextA.DirectionDetermination == BossTile.LookDirectionDetermination.Random)
			{
				directionContainer.Direction = UnityEngine.Random.value > 0.5 ? LookDirection.Right : LookDirection.Left;
			}
			else if(nextA.gridX == Match3Grid.Instance.MaxX - nextA.gridX)
			{
				directionContainer.Direction = UnityEngine.Random.value > 0.5 ? LookDirection.Right : LookDirection.Left;
			}
			else if (nextA.gridX > Match3Grid.Instance.MaxX /2)
			{
				directionContainer.Direction = LookDirection.Left;
			}
			else
			{
				directionContainer.Direction = LookDirection.Right;
			}
		}

		if(nextA.DirectionDetermination == BossTile.LookDirectionDetermination.BestFit)
		{
			CheckIfViewBlocked(nextA, nextB, directionContainer);
		}
	}
	
	/// <summary>
	/// For BestFit tiles, a neighbour of the first tile that allows no objects and lies in the look
	/// direction flips the look to the opposite side; the partner tile is ignored. Right means
	/// higher x and Down means higher y, matching NewFieldOfView.
	/// </summary>
	protected virtual void CheckIfViewBlocked(BossTile nextA, BossTile nextB, LookDirectionContainer directionContainer)
	{
		List<M3BaseTile> neighbours = Match3Grid.Instance.grid.GetNeighbours(nextA);
		foreach( M3BaseTile neigh in neighbours)
		{
			if(neigh == nextB)
			{
				continue;
			}
			if(!neigh.allowObjects)
			{
				if (neigh.gridX > nextA.gridX && directionContainer.Direction == LookDirection.Right)
				{
					directionContainer.Direction = LookDirection.Left;
				}
				else if (neigh.gridX < nextA.gridX && directionContainer.Direction == LookDirection.Left)
				{
					directionContainer.Direction = LookDirection.Right; 
				}
				else if (neigh.gridY > nextA.gridY && directionContainer.Direction == LookDirection.Down)
				{
					directionContainer.Direction = LookDirection.Up; 
				}
				else if (neigh.gridY < nextA.gridY && directionContainer.Direction == LookDirection.Up)
				{
					directionContainer.Direction = LookDirection.Down; 
				}
			}
		}
	}
	
	/// <summary>
	/// Promotes the prepared pair to current and clears the old tiles' Boss link. It resets the
	/// countdown, centres BaseTransform between the new tiles 2 units along negative z, and
	/// rebuilds the field of view. The direction is copied before FindNextPosition overwrites
	/// nextLookDirection.
	/// </summary>
	public virtual void SetNewPosition(bool findNextPosition = true)
	{
		if(currentTileA) currentTileA.Boss = null;
		if(currentTileB) currentTileB.Boss = null;

		this.nextPositionSwitch = PositionSwitchRate;
		currentTileA = nextTileA;
		currentTileB = nextTileB;
		
		this.currentLookDirection.Direction = this.nextLookDirection.Direction;
		
		currentTileA.Boss = this;
		currentTileB.Boss = this;
		
		BaseTransform.position = Vector3.Lerp(Match3Grid.Instance.GetPositionFromTile(currentTileA),
		                                  Match3Grid.Instance.GetPositionFromTile(currentTileB), 0.5f);
		BaseTransform.position -= Vector3.forward *2;

		NewFieldOfView(currentTileA, currentTileB, currentLookDirection.Direction, Light, LightHolder, BubbleContainer, FieldOfView);
		if(findNextPosition)
		{
			FindNextPosition();
		}
		RotateLanternAccordingToLookDirection(ObjectContainer, currentLookDirection.Direction);
	}

	/// <summary>
	/// Left and Right leave the lantern container unrotated; Up and Down turn it 90 degrees about
	/// z.
	/// </summary>
	protected void RotateLanternAccordingToLookDirection(Transform trans, LookDirection direction)
	{
		switch(direction)
		{
			case LookDirection.Left:
				trans.localRotation = Quaternion.Euler(0f, 0f, 0f); break;
			case LookDirection.Right:
				trans.localRotation = Quaternion.Euler(0f, 0f, 0f); break;
			case LookDirection.Up:
				trans.localRotation = Quaternion.Euler(0f, 0f, 90f); break;
			case LookDirection.Down:
				trans.localRotation = Quaternion.Euler(0f, 0f, 90f); break;
		}
	}
#endregion
	public class LookDirectionContainer
	{
		public LookDirection Direction;
	}
	
	/// <summary>
	/// Ignored when the boss is dead, hidden or already stunned. A stun hides the icons, light and
	/// markers, plays the lantern damage and avatar stunned animations, and restarts the teleport
	/// countdown. It also increments the stored KingStunned count and checks stun achievements. The
	/// stun lasts until a hit in a later turn.
	/// </summary>
	public virtual void Stun(BossTile b)
	{
		if(CurrentHealth <= 0 || !ObjectContainer.gameObject.activeInHierarchy)
			return;
		if(stunned)
			return;

		if(!stunnedThisTurn)
		{
			CBAudioManager.Instance.PlaySound("ingame_boss-stun");
		}
		candyKing.ToggleExclamation(false);
		candyKing.ToggleQuestion(false);

		stunned = true;
		stunnedThisTurn = true;
		Animator a = candyKing.GetComponent<Animator>();
		Animator.SetTrigger("damage");
		Light.gameObject.SetActive(false);
		a.SetBool("Stunned", true);
		NextPositionMarkA.SetActive(false);
		NextPositionMarkB.SetActive(false);
		this.nextPositionSwitch = PositionSwitchRate;
		UserPrefs.SetInt("KingStunned", UserPrefs.GetInt("KingStunned") + 1);
		AchievementManager.UnlockBossStunnedAchivements(false);
	}

	/// <summary>
	/// Each player move clears stunnedThisTurn; a stunned boss notices nothing.
	/// </summary>
	protected virtual void OnPlayerMove(M3BaseTile a, M3BaseTile b, bool legalSwitch)
	{
		stunnedThisTurn = false;

		if(stunned) 
			return;
		
		CheckIfSaw(FieldOfView, a, b, legalSwitch);
	}

	/// <summary>
	/// A swap touching a watched cell is punished if legal and only raises suspicion if not.
	/// </summary>
	protected void CheckIfSaw(List<M3BaseTile> fieldOfView, M3BaseTile a, M3BaseTile b, bool legalSwitch)
	{
		bool sawA = fieldOfView.Contains(a);
		bool sawB = fieldOfView.Contains(b);

		if(sawA || sawB)
		{
			if(legalSwitch)
			{
				DoPunishAction(a, b);
			}
			else
			{
				DoSuspectAction(a, b);
			}
		}
	}

	/// <summary>
	/// Shows the question mark and confused animation unless the boss is already alerted, stunned
	/// or dead. Random.Range(1, 8) picks one of seven confused sounds.
	/// </summary>
	protected virtual void DoSuspectAction(M3BaseTile a, M3BaseTile b = null)
	{
		if(candyKing.AlertedParticle.activeSelf || stunned || CurrentHealth <= 0)
			return;
				
		candyKing.ToggleQuestion(true); 
		Animator.SetTrigger("confused");
		CBAudioManager.Instance.PlaySound("ingame_boss-confused_" + UnityEngine.Random.Range(1, 8));
		
	}
	
	/// <summary>
	/// Shows the alert and queues an attack, which OnMoveComplete starts once the move has
	/// finished.
	/// </summary>
	protected virtual void DoPunishAction(M3BaseTile a, M3BaseTile b)
	{
        if (!stunned)
        {
			candyKing.ToggleQuestion(false);
            candyKing.ToggleExclamation(true);
            CBAudioManager.Instance.PlaySound("ingame_boss-alert");
            Animator bossAnimator = candyKing.GetComponent<Animator>();
            bossAnimator.SetTrigger("Loading");
            queueSpawn = true;
        }
	}

	/// <summary>
	/// Bandit bosses schedule a Bandit on the tile, coloured like the object it replaces or with
	/// the generator's next colour when the tile is empty, and destroy the current object. Other
	/// bosses append a lock tile at the same coordinates.
	/// </summary>
	protected virtual void SpawnTile()
	{
		candyKing.ToggleExclamation(false);
		M3BaseTile tile = tileToSpawn;
		if(BossType == BossType.Bandit)
		{
			M3ObjectGenerator g = CandyBanditGame.Instance.GetGenerator();
			M3BaseTile t = tile;
			Bandit b = g.GetObject("special/Bandit") as Bandit;
            b.color = t.currentObject == null ? g.GetNext() : t.currentObject.color;
            t.scheduledToSpawn = b;
			if(t.currentObject)
			{
				t.currentObject.Destruct();
			}
		}
		else
		{
			SpawnInfo info = new SpawnInfo{prefab = "lock", x =tile.gridX, y = tile.gridY};
			M3BaseTile t = M3BaseTile.CreateTile(info);
			Match3Grid.Instance.grid.AppendTile(t, tile.gridX, tile.gridY);
		}
       
	}


}

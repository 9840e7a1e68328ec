/*
 * Runs all active gravity lines and landing wobbles each frame and tunes the fall timing as
 * matches chain. It is a singleton that creates its own GameObject on first use. It keeps one
 * ImpactEvent list and one SpawnPoint per grid column, with list index equal to column x. Lines
 * started in the same frame are staggered by curLineDelay, which is reset at the end of each
 * Update. Matches speed up the falls and Reset on each new move restores the base values, except
 * while EndGame.IsInvoking.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ImpactGravityManager : MonoBehaviour {
    private List<GravityLine> gravityLines;
    private List<List<ImpactEvent>> impactEvents;
	public List<SpawnPoint> SpawnPoints;

    #region Singleton
    /// <summary>
    /// Created on demand, so Awake and therefore the grid must be ready on first access.
    /// </summary>
    private static ImpactGravityManager instance;
    public static ImpactGravityManager Instance {
        get {
            if (!instance) {
                instance = new GameObject("ImpactGravityManager").AddComponent<ImpactGravityManager>();
            }
            return instance;
        }
    }
    #endregion

    /// <summary>
    /// The start delay for the next line created this frame: 0.05, 0.13, 0.21 and so on, or steps
    /// of 0.04 during the end game.
    /// </summary>
    private float curLineDelay = 0.05f;
    
    private const float FOLLOW_THROUGH_INCREASE_RATE = 1.15f;
    private const float MIN_ANTICIPATION_OFFSET = 0.077f;
    private const float COLUMN_DIFF_OFFSET = 0.08f;
    private const float MAX_FALL_SPEED = 47.0f;
    private const float FALL_SPEED_INCREASE_RATE = 1.15f;
    private const float BASE_FALL_ACCELERATION = 55.0f;

    private static float baseFallSpeed = 44f;
    private static float baseAnticipationOffset = 0.1f;
    private static float baseFollowThroughOffset = 0.1f;    
    public float CurAnticipationOffset;
 	public float CurFollowThroughOffset;

    private void Awake() {
        this.gravityLines = new List<GravityLine>();
        this.impactEvents = new List<List<ImpactEvent>>();
        
        // One impact list per grid column, so that AddImpact can index by gridX.
        foreach (var item in Match3Grid.Instance.grid)
        {
            this.impactEvents.Add(new List<ImpactEvent>());
        }

		SetupSpawnPoints();

        Reset();        
    }

    private void Start() {
        Match3Grid.Instance.GotMatch += OnGotMatch;
        Match3Grid.Instance.NewMove += Reset;

    }

    /// <summary>
    /// The end game doubles the speed cap to 94, removes the anticipation gap, and sets a fixed
    /// acceleration of 100.
    /// </summary>
    public void SetEndGameSpeed()
    {
        GravityEvent.MaxFallSpeed = MAX_FALL_SPEED * 2f;
        CurAnticipationOffset = 0f;
        GravityEvent.FallSpeedIncreaseRate = 100f;
    }

    /// <summary>
    /// Each match multiplies the fall speed cap and acceleration by 1.15, with the cap limited to
    /// 47, and shortens the follow-through. From Reset values, the first match gives a cap of 44,
    /// an acceleration of 55 and a follow-through of 0.1. A second match gives 47 and 0.087, and a
    /// third clamps the follow-through at 0.077.
    /// </summary>
    private void OnGotMatch(DragDirection lastDirection, List<M3BaseTile> matches) {
		if (EndGame.IsInvoking) {
			return;
		}
        GravityEvent.MaxFallSpeed *= FALL_SPEED_INCREASE_RATE;
        GravityEvent.MaxFallSpeed = Mathf.Clamp(GravityEvent.MaxFallSpeed, 0, MAX_FALL_SPEED);
        GravityEvent.FallSpeedIncreaseRate *= FALL_SPEED_INCREASE_RATE;

        CurFollowThroughOffset /= FOLLOW_THROUGH_INCREASE_RATE;
        CurFollowThroughOffset = Mathf.Clamp(CurFollowThroughOffset, MIN_ANTICIPATION_OFFSET, baseAnticipationOffset);
    }

    /// <summary>
    /// The base values are pre-divided by 1.15 (44/1.15 ≈ 38.3 and 55/1.15 ≈ 47.8), so that the
    /// first match brings them back to exactly 44 and 55. Both offsets start at 0.115.
    /// </summary>
    private void Reset() {
		if (EndGame.IsInvoking) {
			return;
		}
        GravityEvent.MaxFallSpeed = baseFallSpeed/FALL_SPEED_INCREASE_RATE;
        GravityEvent.FallSpeedIncreaseRate = BASE_FALL_ACCELERATION/FALL_SPEED_INCREASE_RATE;
        CurAnticipationOffset = baseAnticipationOffset * FOLLOW_THROUGH_INCREASE_RATE;
        CurFollowThroughOffset = baseFollowThroughOffset * FOLLOW_THROUGH_INCREASE_RATE;
    }

	/// <summary>
	/// A column with no usable tile still gets an empty SpawnPoint, which keeps the index equal to
	/// the column x.
	/// </summary>
	private void SetupSpawnPoints() {
		SpawnPoints = new List<SpawnPoint>();

		foreach (M3BaseTile[] column in Match3Grid.Instance.grid)
		{
			M3BaseTile highest = GetHighestPositionInColumn(column);
            if (!highest) {
                SpawnPoints.Add (new SpawnPoint ());
            }else{
                // The spawn position is one tile size above the highest usable tile of the column.
                SpawnPoint sp = new SpawnPoint{
				    Position = Match3Grid.Instance.GetPositionFromTile(highest) + Vector3.up * Match3Grid.Instance.TileSize,
				    Generator = Match3Grid.Instance.currentGame.GetGenerator(),
				    FirstTileGridX = highest.gridX,
				    FirstTileGridY = highest.gridY,
			    };
			    SpawnPoints.Add(sp);
            }
		}
	}

	private M3BaseTile GetHighestPositionInColumn(M3BaseTile[] column) {
		for (int i = 0; i < column.Length; i++)
		{
            // The first tile from the top that can hold objects, is not fall-through and is not a
            // teleport exit, or that is destructible.
            if ((column[i].AllowsObjects() && !column[i].allowObjectFallThrough && !(column[i] is TeleportOut)) || column[i].isDestructable)
            {
				return column[i];
			}
		}

		return null;
	}

    void Update() {
        foreach (var impArray in impactEvents) {
            // Iterates over a copy, so that finished impacts can be removed during the loop.
            foreach (var imp in impArray.ToArray()) {
                imp.Update();
                if (imp.Finished) {
                    impArray.Remove(imp);
                }
            }
        }

        foreach (var line in gravityLines) {
            line.Update();
        }

        gravityLines.RemoveAll(line => line.HasFinished());
		curLineDelay = 0.05f;
    }

    #region Public Methods

    /// <summary>
    /// Does nothing for an empty tile or a moving object. It also skips when a running impact on
    /// the same object still has more than 80% of the new squared strength left. For example, an
    /// old offset of length 1 at time 0.5 has 0.25 left, and this blocks a new offset of length 0.5
    /// (0.25 × 0.8 = 0.2).
    /// </summary>
    public void AddImpact(M3BaseTile tile, Vector2 offset, float delay = 0, float duration = 0.8f, int waves = 7, bool animate = false) {
        if (tile == null || tile.currentObject == null || tile.currentObject.isAnimating) {
            return;
        }

        M3BaseObject obj = tile.currentObject;

        if (impactEvents[tile.gridX].Any(impObj => impObj.Obj == obj && (impObj.Offset * (1-impObj.NormalizedTime)).sqrMagnitude > offset.sqrMagnitude * 0.8)) {
            return;
        }

        ImpactEvent e = new ImpactEvent {
            Obj = obj,
            Delay = delay,
            Duration = duration,
            Offset = offset,
            Waves = waves,
            Rotation = obj.transform.localEulerAngles.z,
            Animate = animate
        };

        impactEvents[tile.gridX].Add(e);   
    }

    /// <summary>
    /// Registers the line and advances the stagger only when the line claimed at least one object.
    /// It returns whether the line was added.
    /// </summary>
    public bool SetNewGravityLine(M3BaseTile bottomTile, float? customDelay = null) {
        float delay = customDelay == null ? curLineDelay : (float)customDelay;

		GravityLine line = new GravityLine(bottomTile, delay, CurAnticipationOffset);

		if(line.TopEvents.Count > 0) {
			if (EndGame.IsInvoking) {
				curLineDelay += 0.04f;
			}else{
				curLineDelay += COLUMN_DIFF_OFFSET;
			}
			gravityLines.Add(line);
			return true;
		}
		return false;
    }
    #endregion

    internal bool IsActive() {
        return gravityLines.Count > 0;
    }
}

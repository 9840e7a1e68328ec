/*
 * Bandit piece that climbs toward row 0 after each completed move. Start subscribes to
 * RoundComplete and MoveComplete. The isNewBorn flag keeps a new bandit still until the next
 * RoundComplete; after that, each MoveComplete calls Move. Move swaps the bandit with the object
 * in the nearest object-holding cell above, or reports an escape once IsAtTop holds. Destruct
 * records the kill, and DestructionFinished unsubscribes from both events before the base cleanup
 * runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Bandit : ColorSwitchableObject
{
    public ParticleSystem BanditDeathParticles;

    private bool firstAssign = true;
    private bool isNewBorn;

    /// <summary>
    /// Only the first tile assignment plays the spawn animation; later assignments do nothing.
    /// </summary>
    public override void AssignedToTile()
    {
        if (firstAssign)
        {
            firstAssign = false;
            SpawnObject();
        }
    }

    void Start()
    {
        SetColor(color);
        isNewBorn = true;
        Match3Grid.Instance.RoundComplete += OnNewMove;
        Match3Grid.Instance.MoveComplete += OnMoveComplete;
    }

    public override void PlayLandingSound()
    {
        CBAudioManager.Instance.PlaySound("ingame_minion-falling_" + UnityEngine.Random.Range(1, 4), this.transform.position);
    }

    void OnNewMove()
    {
        isNewBorn = false;
    }

    void OnMoveComplete()
    {
        if (!isNewBorn)
        {
            Move();
        }
    }

    void Move()
    {
        Match3Grid g = Match3Grid.Instance;

        if (IsAtTop())
        {
            CBAudioManager.Instance.PlaySound("ingame_minion-winning", this.transform.position);
            BanditManager.Instance.BanditEscaped();

            return;
        }

        // IsAtTop treats row 0 as the top, so gridY - 1 is the next cell toward it; the loop skips
        // cells that cannot hold objects.
        M3BaseTile nextTile = g.grid[currentTile.gridX][currentTile.gridY - 1];

        while (!nextTile.AllowsObjects())
            nextTile = g.grid[nextTile.gridX][nextTile.gridY - 1];

        PlayClimbingSound(this.transform.position);

        M3BaseObject tileObject = nextTile.currentObject;

        // The two drags swap places: the displaced object goes into the bandit's old cell and the
        // bandit takes nextTile, both with the same 0.5 argument.
        g.AssignTile(currentTile, tileObject, AssignAction.DRAG, 0.5f);
        g.AssignTile(nextTile, this, AssignAction.DRAG, 0.5f);

        // Clearing the flag makes the grid run a new match check, because the displaced object now
        // sits in a new cell.
        Match3Grid.Instance.HasDoneMatchCheck = false;
    }

    /// <summary>
    /// The climbing-sound history is static, so all bandits share it; there are five possible
    /// clips, and the count check below stops before the reroll loop would have no free index left.
    /// </summary>
    const int RECENT_SOUND_BUFFER_SIZE = 4;
    static List<int> lastClimbingSoundIndices = new List<int>();
    static float lastTimeClimbingSound;
    private static void PlayClimbingSound(Vector3 position)
    {
        int randomIndexForClimbingSound = UnityEngine.Random.Range(1, 6);

        // A sound within 0.2 of the previous one joins a burst and gets an index not yet used in
        // it; once five are recorded (Count 5 > 4) further sounds are dropped. Calls at 1.00, 1.05
        // and 1.10 get three distinct clips; a call at 1.50 clears the history.
        if (lastTimeClimbingSound > (Time.time - 0.2f))
        {
            if (lastClimbingSoundIndices.Count > RECENT_SOUND_BUFFER_SIZE)
                return;

            while (lastClimbingSoundIndices.Contains(randomIndexForClimbingSound))
                randomIndexForClimbingSound = UnityEngine.Random.Range(1, 6);
        }
        else
        {
            lastClimbingSoundIndices.Clear();
        }

        lastClimbingSoundIndices.Add(randomIndexForClimbingSound);
        lastTimeClimbingSound = Time.time;

        CBAudioManager.Instance.PlaySound("ingame_minion-climbing_" + randomIndexForClimbingSound, position);
    }

    private bool IsAtTop()
    {
        int x = currentTile.gridX;
        int y = currentTile.gridY - 1;
        while (y >= 0)
        {
            // The scan ends at the first cell that both holds objects and stops falling objects;
            // the bandit is at the top if the scan ran past row 0 or ended on a spawn point.
            if (!Match3Grid.Instance.grid[x][y].allowObjectFallThrough && Match3Grid.Instance.grid[x][y].allowObjects)
            {
                break;
            }
            y--;
        }

        return y < 0 || Match3Grid.Instance.grid[x][y] is SpawnPointTile;
    }

    public override M3BaseObject Destruct(M3Color hitByColor, float scoreModifier)
    {
        if (thisisdestroyed)
            return null;

        // A scoreModifier of -1 or less destroys the bandit without sound.
        if (scoreModifier > -1)
        {
            PlayDeathSound(transform.position);
        }

        isAnimating = true;

        EffectsHelper.Instance.BanditAnimation(gameObject);

        BanditDeathParticles.gameObject.SetActive(true);


        gotMatched = true;
        thisisdestroyed = true;
       
        // Raised here because this override never calls base.Destruct, which would otherwise raise
        // it.
        if (Match3Grid.Instance.ObjectDestroyed != null)
            Match3Grid.Instance.ObjectDestroyed(this, scoreModifier);

        int foughtMinions = UserPrefs.GetInt("FoughtMinions");
        UserPrefs.SetInt("FoughtMinions", foughtMinions + 1);
		AchievementManager.UnlockMinionAchivements();

        return this;
    }

    private IEnumerator DoDeathAnimation(M3Color hitByColor, float scoreModifier)
    {
        yield return new WaitForSeconds(2f);

        base.Destruct(hitByColor, 0);
    }

    static float lastTimeDeathSound;
    /// <summary>
    /// A static throttle: deaths within 0.1 of the last played death sound stay silent, so a mass
    /// kill plays one clip.
    /// </summary>
    private static void PlayDeathSound(Vector3 position)
    {
        if (lastTimeDeathSound > (Time.time - 0.1f))
            return;

        lastTimeDeathSound = Time.time;

        CBAudioManager.Instance.PlaySound("ingame_minion-die", position);
    }

    public override void DestructionFinished()
    {
        BanditManager.Instance.BanditDestroyed();
        Match3Grid.Instance.MoveComplete -= OnMoveComplete;
        Match3Grid.Instance.RoundComplete -= OnNewMove;

        // Detaching the particles keeps them playing when the base cleanup deactivates this object
        // and its children.
        BanditDeathParticles.transform.parent = null;     

        base.DestructionFinished();
    }

    public void OnDestroy()
    {

    }
}

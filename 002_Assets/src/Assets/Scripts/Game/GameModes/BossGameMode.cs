/*
 * Sets up and runs a boss level. InitGame turns the JSON settings into a Settings object,
 * instantiates the matching boss prefab, gives the boss its health, name and dangerous colours,
 * fills the boss UI, and subscribes to Match3Grid events that later drive the king's animator and
 * the boss start. The objective checks and the "so close" text all compare the boss's current
 * health with its max health. The class registers itself with CandyBanditGame as a success
 * objective, so InitGame must run before any other member, because boss is only assigned there.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

internal class BossGameMode : MonoBehaviour, IGameSuccessObjective, IM3GameMode
{
    /// <summary>
    /// Boss interface found on the instantiated prefab; it stays null until InitGame has run.
    /// </summary>
    private IBoss boss;

    public string FailedDescription
    {
        get
        {
            return LocalizationManager.GetString("out_of_moves_description_boss");
        }
    }

    public string FailedDescriptionSoClose
    {
        get
        {
            return GetDescriptionText();
        }
    }

    public void InitGame(JObject settings)
    {
		// Converts the JObject back to a string so Json.NET can fill Settings; any field missing
		// from the JSON keeps its default, for example guards stays 1.
		var inputs = JsonConvert.DeserializeObject<Settings>(settings.ToString());
		var bossObject = (GameObject)Instantiate(GetBossPrefab(inputs.type, inputs.guards));
        boss = bossObject.GetInterface<IBoss>();
        // The prefab must carry an FOVBoss component, which receives the raw type from the
        // settings.
        bossObject.GetComponent<FOVBoss>().BossType = inputs.type;
		boss.MaxHealth = inputs.maxHealth;
		boss.Name = inputs.name;
		// DangerousColors gets its own list built from the settings array.
		boss.DangerousColors = inputs.colors.ToList();
		Debug.Log("boss number of guards " + inputs.guards);

        // The health bar starts full, with current and max health both set to MaxHealth.
        UIIngame.Instance.UIBosses.SetHealth(boss.MaxHealth, boss.MaxHealth);

        // Each dangerous colour is wrapped in an M3ObjectSpawn that sets only color, which is the
        // form the boss UI takes.
        var dangerousColors = inputs.colors.Select(m3Color => new M3ObjectSpawn{color = m3Color}).ToList();

        UIIngame.Instance.UIBosses.SetDangerousColors(dangerousColors);
        UIIngame.Instance.UIBosses.Show();

        UIPreGamePanel.Instance.Boss.Show();
        Match3Grid.Instance.EndGameStarted += OnEndGameStarted;
	    if (UIIngame.Instance.AvatarPanel)
	    {
		    UIIngame.Instance.AvatarPanel.ShowBoss();
	    }

	    // boss.Init is called only after MaxHealth, Name and DangerousColors have been assigned.
	    boss.Init();
        Match3Grid.Instance.GameStarted += OnGameStarted;
        Match3Grid.Instance.FailedGameStarted += OnGameFailed;
        Match3Grid.Instance.ContinueAfterFail += OnContinueAfterFail;
        MovesManager.Instance.Init();
        CandyBanditGame.Instance.AddGameSuccessObjective(this);
    }

	void OnEndGameStarted()
	{
		// Writes the level number to PlayerPrefs only when the level being played is the account's
		// current level; replaying an earlier level writes nothing.
		if (Assets.Account.Account.Instance.User.CurrentLevel == Match3Grid.Instance.currentLevel.LevelNumber)
		{
			var value = Match3Grid.Instance.currentLevel.LevelNumber;
			PlayerPrefs.SetInt("hiddenTreasureTrigger", value);
		}
	}


    void OnContinueAfterFail()
    {
        // Finds the king by its instantiated object name and clears the GameFailed bool that
        // OnGameFailed set.
        var kingGameObject = GameObject.Find("CandyKing(Clone)"); ;   
        var animator = kingGameObject.GetComponent<Animator>();

        animator.SetBool("GameFailed", false);
    }

    void OnGameFailed()
    {
        var kingGameObject = GameObject.Find("CandyKing(Clone)");
        var hitAnimator = kingGameObject.GetComponent<Animator>();
        hitAnimator.SetBool("GameFailed", true);
        CBAudioManager.Instance.PlaySound("boss_winning", 0f, 0.5f);
    }

	void OnGameStarted()
	{
		boss.GameStarted();
	}

	public int MIN_MATCHES()
	{
		return 3;
	}

    /// <summary>
    /// Tutorial type loads TutorialBoss and any other type loads FOVBoss, but a guard count above 1
    /// replaces either choice with DoubleFOVBoss, so a tutorial boss with 2 guards gets the double
    /// prefab.
    /// </summary>
    GameObject GetBossPrefab(BossType bossIdentifier, int guards)
    {
	    GameObject bossObject = bossIdentifier == BossType.Tutorial ? 
		    (GameObject)Resources.Load("objects/bosses/TutorialBoss") : 
		    (GameObject)Resources.Load("objects/bosses/FOVBoss");

		    if(guards > 1)
			    bossObject = (GameObject) Resources.Load("objects/bosses/DoubleFOVBoss");
			

	    return bossObject;
	}

    public bool IsObjectiveComplete()
    {
        // Health at or below zero counts as defeated, so overkill damage still completes the
        // objective.
        return boss.CurrentHealth <= 0;
    }

    string GetDescriptionText()
    {
        // Float casts avoid integer division; for example, 30 health left of 200 gives 15, which
        // is rounded for the text.
        var percentleft = (float)boss.CurrentHealth / (float)boss.MaxHealth * 100f;
        return LocalizationManager.GetFormattedString("so_close_description_boss",new object[]{Mathf.RoundToInt(percentleft)});
    }

    public bool IsCloseToCompleteObjective()
    {
        // "Close" means at least 90% of max health has been dealt; with a max of 200, current
        // health must be 20 or less (damage 180 >= 180).
        int val = boss.MaxHealth - boss.CurrentHealth;
        return ( val >= boss.MaxHealth * 0.9f );
    }

    public void SetupFailedPanel(UIGameFailedEnding failedPanel)
    {
        // Uses objective slot 0. When ScoreManager reports the objective incomplete, the first
        // image's parent is hidden; otherwise the second and third images' parents are hidden.
        var isSoClose = !ScoreManager.Instance.IsObjectiveComplete();
        var objective = failedPanel.GetCurrectGameObjective(0);
        if(isSoClose)
        {
            objective.Images[0].gameObject.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            objective.Images[1].gameObject.transform.parent.gameObject.SetActive(false);
            objective.Images[2].gameObject.transform.parent.gameObject.SetActive(false);
        }
        objective.gameObject.SetActive(true);
    }

    public void SetupSuccsessPanel(UIGameSuccessPanel succsessPanel)
    {
        var objective = succsessPanel.GetCurrectGameObjective(-2);
    }

    public string StandardTilePrefab { get { return "standard"; } }

    /// <summary>
    /// Returns a new list, so callers can change it without touching boss.DangerousColors.
    /// </summary>
    public List<M3Color> GetColors()
    {
        var colors = new List<M3Color>();

        foreach (var dangerousColor in boss.DangerousColors)
        {
            colors.Add(dangerousColor);
        }
        return colors;
    }

	/// <summary>
	/// Shape of a boss level's JSON settings; guards defaults to 1 when the JSON leaves it out.
	/// </summary>
	public class Settings
	{
		public BossType type;
		public string name;
		public int guards = 1;
		public int maxHealth;
		public M3Color[] colors;
	}
}

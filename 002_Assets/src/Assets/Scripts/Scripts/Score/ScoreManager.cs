/*
 * Computes and displays the score. OnGotMatch builds a match score from the base score, a chain
 * modifier that grows on cascades within a move, a growing match bonus, a size bonus and bonuses
 * for special tiles. OnObjectDestroyed awards that score to the triggering tile's object, plus a
 * base score scaled by scoreModifier to every destroyed object. Each award raises
 * CandyBanditGame.Instance.CurrentScore, updates the score panel and animates a coloured floating
 * number on ScoreCanvas. Modifiers reset on MoveComplete. The objective is met when the score
 * reaches the level's TargetScore.First.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScoreManager : MonoBehaviour, IGameSuccessObjective
{
	public int BaseScore = 30;
	/// <summary>
	/// Multiplies the base score per matched tile; it starts at 1 in each move.
	/// </summary>
	private int currentChainModifier = 1;

	/// <summary>
	/// Set after the first match of a move, so the modifiers grow only from the second match
	/// onward.
	/// </summary>
	private bool addToModifier;
	/// <summary>
	/// True for 0.3 s after each NewMove; matches in that window do not raise the modifiers.
	/// </summary>
	private bool gridIsActive;

	/// <summary>
	/// Last score computed by OnGotMatch, paid out in OnObjectDestroyed.
	/// </summary>
	private int score;

	private int currentMatchModifier;
	public int CurrentComboModifier;

	[HideInInspector]
	public bool ShowColoredSpecialCandyScore;

	/// <summary>
	/// Positions already used for floating text this frame; Update clears the list.
	/// </summary>
	private List<Vector2> addedThisFrame = new List<Vector2>();
	private static ScoreManager instance;

	public string FailedDescription => LocalizationManager.GetString("out_of_moves_description_score");

	public string FailedDescriptionSoClose => LocalizationManager.GetString("out_of_moves_description_score");

	public void Init()
	{
		Match3Grid.Instance.ObjectDestroyed += OnObjectDestroyed;
		Match3Grid.Instance.GotMatch += OnGotMatch;
		Match3Grid.Instance.NewMove += OnNewMove;
		Match3Grid.Instance.MoveComplete += OnMoveComplete;
		Match3Grid.Instance.GridSolved += OnGridSolved;
		Match3Grid.Instance.GameStarted += OnGameStarted;
		Match3Grid.Instance.EndGameStarted += OnEndGameStarted;
		CandyBanditGame.Instance.AddGameSuccessObjective(this);
	}

	private void OnGameStarted()
	{
		ShowColoredSpecialCandyScore = false;
	}

	private void OnEndGameStarted()
	{
		ShowColoredSpecialCandyScore = true;
	}

	private void OnGridSolved()
	{
		CurrentComboModifier = 0;
	}

	private void OnNewMove()
	{
		StartCoroutine(GridActiveCoroutine());
	}

	private IEnumerator GridActiveCoroutine()
	{
		gridIsActive = true;
		yield return new WaitForSeconds(0.3f);
		gridIsActive = false;
	}

	private void Update()
	{
		addedThisFrame.Clear();
	}

	private void OnMoveComplete()
	{
		currentChainModifier = 1;
		currentMatchModifier = 0;
		CurrentComboModifier = 0;
		addToModifier = false;
	}

	public static ScoreManager Instance
	{
		get
		{
			if (!instance)
			{
				instance = new GameObject("ScoreManager").AddComponent<ScoreManager>();
			}
			return instance;
		}
	}

	public void AddScore(int score, Vector3 pos, M3Color clr = M3Color.NONE)
	{
		// Vector3 converts to Vector2 here, so z is ignored. Each clash moves the text up one
		// unit, so three awards at one spot land at y, y+1 and y+2.
		while (addedThisFrame.Contains(pos))
		{
			pos += Vector3.up;
		}
		addedThisFrame.Add(pos);
		// A zero or negative score reserves the position but changes neither the total nor the
		// display.
		if (score > 0)
		{
			CandyBanditGame.Instance.CurrentScore += score;
			UIIngame.Instance.UIScorePanel.UpdateScore(score);
			// The viewport point becomes the anchor on the canvas, so with a zero anchored
			// position the text sits over the object's screen position.
			Vector3 vector = Camera.main.WorldToViewportPoint(pos);
			GameObject scoreTextFromColor = GetScoreTextFromColor(clr);
			GameObject fromPoolOrInstantiate = InGameObjectPool.Instance.GetFromPoolOrInstantiate(scoreTextFromColor, pos, Quaternion.identity);
			FloatingText component = fromPoolOrInstantiate.GetComponent<FloatingText>();
			if (component != null)
			{
				component.transform.SetParent(UIIngame.Instance.ScoreCanvas.transform);
				component.transform.localScale = Vector3.one;
				RectTransform rectTransform = (RectTransform)component.transform;
				rectTransform.anchorMax = vector;
				rectTransform.anchorMin = vector;
				rectTransform.anchoredPosition3D = Vector3.zero;
				component.DisplayText(score.ToString());
				StartCoroutine(ScoreAnimation(rectTransform));
			}
		}
	}

	private IEnumerator ScoreAnimation(RectTransform tr)
	{
		tr.localScale = Vector3.zero;
		StartCoroutine(ScoreMove(tr));
		float t = 0f;
		while (t < 1f && (bool)tr)
		{
			t += Time.deltaTime * 1.1f;
			// Scale bounces and settles at 1 over about 0.9 s. For example, at t=0.1:
			// PingPong(0.6)=0.6, plus 0.08, gives 0.68, and lerping toward 1 by 0.1 gives 0.712.
			tr.localScale = Vector2.one * Mathf.Lerp(Mathf.PingPong(t * 6f, 1.2f) + Mathf.Clamp(t * 0.8f, 0f, 0.4f), 1f, t);
			yield return null;
		}
		yield return new WaitForSeconds(0.3f);
		t = 0f;
		while (t < 1f)
		{
			// After a 0.3 s hold, the text shrinks to zero in about 0.25 s and goes back to the
			// pool.
			t += Time.deltaTime * 4f;
			tr.localScale = Vector2.Lerp(tr.localScale, Vector2.zero, t);
			yield return null;
		}
		InGameObjectPool.Instance.DestroyObject(tr.gameObject);
	}

	private IEnumerator ScoreMove(RectTransform tr)
	{
		float t = 0f;
		Vector2 start = Vector2.zero;
		Vector2 end = new Vector2(0f, 240f);
		while (t < 1f && (bool)tr && tr.gameObject.activeSelf)
		{
			// Rises 240 anchored units. Progress speed starts at 0.25 per second and reaches 0.5
			// from t=0.5 on. It stops early if the object is deactivated.
			t += Time.deltaTime * Mathf.Clamp01(t + 0.5f) * 0.5f;
			tr.anchoredPosition = Vector2.Lerp(start, end, t);
			yield return null;
		}
	}

	public GameObject GetScoreTextFromColor(M3Color clr)
	{
		// Any other colour, NONE included, uses white text.
		switch (clr)
		{
		case M3Color.RED:
			return GameLibrary.Instance.GameObjects["FloatingTextRed"];
		case M3Color.BLUE:
			return GameLibrary.Instance.GameObjects["FloatingTextBlue"];
		case M3Color.YELLOW:
			return GameLibrary.Instance.GameObjects["FloatingTextYellow"];
		case M3Color.GREEN:
			return GameLibrary.Instance.GameObjects["FloatingTextGreen"];
		case M3Color.ORANGE:
			return GameLibrary.Instance.GameObjects["FloatingTextOrange"];
		case M3Color.PURPLE:
			return GameLibrary.Instance.GameObjects["FloatingTextPurple"];
		default:
			return GameLibrary.Instance.GameObjects["FloatingTextWhite"];
		}
	}

	public void OnObjectDestroyed(M3BaseObject o, float scoreModifier)
	{
		// The triggering tile's object also gets the whole match score. Every destroyed object
		// gets BaseScore·scoreModifier truncated, for example 30·1.5=45.
		if (CandyBanditGame.Instance.triggeringTile != null && o == CandyBanditGame.Instance.triggeringTile.currentObject)
		{
			AddScore(score, o.transform.position, o.color);
		}
		AddScore((int)((float)BaseScore * scoreModifier), o.transform.position, o.color);
	}

	public void ComboCandyTriggered()
	{
		CurrentComboModifier++;
	}

	public void OnGotMatch(DragDirection lastDirection, List<M3BaseTile> matches)
	{
		score = 0;
		if (addToModifier && !gridIsActive)
		{
			currentChainModifier++;
			// Grows in steps of 50 while it is at most 500, so it caps at 550.
			if (currentMatchModifier <= 500)
			{
				currentMatchModifier += 50;
			}
		}
		addToModifier = true;
		int num = 0;
		foreach (M3BaseTile match in matches)
		{
			num += GetScoreForSpecialObjects(match);
		}
		// Example: a 4-tile first match with no specials scores 30·4+50=170. A later 3-tile
		// cascade outside the 0.3 s window scores 30·(2·3)+0+50=230.
		score = BaseScore * (currentChainModifier * matches.Count) + GetScoreByAmountOfObjects(matches.Count) + currentMatchModifier + num;
	}

	private int GetScoreByAmountOfObjects(int amount)
	{
		switch (amount)
		{
		case 0:
		case 1:
		case 2:
		case 3:
			return 0;
		case 4:
			return 50;
		default:
			return 100;
		}
	}

	private int GetScoreForSpecialObjects(M3BaseTile tile)
	{
		// Checked in order and only the first match counts: CandyBag 120, Bandit 50, a LockTile
		// component 50.
		if (tile.currentObject is CandyBag)
		{
			return 120;
		}
		if (tile.currentObject is Bandit)
		{
			return 50;
		}
		if ((bool)tile.GetComponent<LockTile>())
		{
			return 50;
		}
		return 0;
	}

	public bool IsObjectiveComplete()
	{
		return CandyBanditGame.Instance.CurrentScore >= Match3Grid.Instance.currentLevel.TargetScore.First;
	}

	public bool IsCloseToCompleteObjective()
	{
		// Always false, so the objective is never reported as close.
		return false;
	}

	public void SetupFailedPanel(UIGameFailedEnding failedPanel)
	{
	}

	public void SetupSuccsessPanel(UIGameSuccessPanel succsessPanel)
	{
	}
}

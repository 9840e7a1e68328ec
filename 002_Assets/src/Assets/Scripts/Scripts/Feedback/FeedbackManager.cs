/*
 * Shows on-screen feedback for a match-3 round: combo banners when enough objects are destroyed in
 * one move, shuffle and ingredient notices, a level-complete banner, and an effect that flies from
 * a board position to the screen centre. Init hooks grid and tutorial events. Destroyed objects
 * are counted only while the game has started and feedback is enabled, and the count is checked
 * and reset when each move completes. Effects are prefabs instantiated in front of the camera and
 * destroyed after a delay. curEffect and isShowing make a new effect wait for the one on screen,
 * and levelComplete drops later effects that are not the completion banner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FeedbackManager : MonoBehaviour
{
	public GameObject SmallComboPrefab;
	/// <summary>
	/// Thresholds are inclusive lower bounds, and each tier runs up to the next one; for example,
	/// 15 destroyed objects falls in 12..17 and shows the small prefab.
	/// </summary>
	public int SmallCombo = 12;

	public GameObject MediumComboPrefab;
	public int MediumCombo = 18;

	public GameObject LargeComboPrefab;
	public int LargeCombo = 24;

	public GameObject XlargeComboPrefab;
	public int XlargeCombo = 30;

	public GameObject CandyShuffle;
	public GameObject LevelComplete;
	public GameObject PlunderMania;
	public GameObject IngredientCollected;
	public GameObject DigDugConnected;

	public SpriteRenderer IngredientSprite;

	public Sprite Cherry;
	public Sprite SugarBowl;
	public Sprite Chocolate;

	/// <summary>
	/// Set by LevelWon. Once true, ComboCheck shows nothing and ShowFeedback discards queued
	/// effects unless they are the completion banner.
	/// </summary>
	public bool levelComplete;

	private bool hasGameStarted;

	private bool isEnabled = true;

	/// <summary>
	/// Objects destroyed during the current move; OnMoveComplete resets it after the combo check.
	/// </summary>
	private int numbersOfObjects;

	private Canvas canvas;

	/// <summary>
	/// Most recently instantiated effect. ShowFeedback waits while it still exists; after Destroy,
	/// Unity's bool conversion makes it false.
	/// </summary>
	private GameObject curEffect;

	/// <summary>
	/// Gates DoShowIngredientCollected and ShowFeedbackFromPosition, which wait until it is
	/// cleared.
	/// </summary>
	private bool isShowing;

	private static FeedbackManager instance;

	public static FeedbackManager Instance
	{
		get
		{
			if (!instance)
			{
				// Lazily instantiates the "FeedbackManager" prefab from Resources and caches its
				// component. A destroyed instance tests false, so it is recreated.
				instance = ((GameObject)Instantiate(Resources.Load("FeedbackManager"))).GetComponent<FeedbackManager>();
			}
			return instance;
		}
	}

	public void Init()
	{
		Match3Grid.Instance.ObjectDestroyed += OnObjectDestroyed;
		Match3Grid.Instance.GameStarted += OnGameStarted;
		Match3Grid.Instance.MoveComplete += OnMoveComplete;
		Match3Grid.Instance.Shuffle += OnShuffle;
		Match3Grid.Instance.EndGameStarted += LevelWon;
		TutorialManager.Instance.TutorialStarted += OnDisableFeedback;
		TutorialManager.Instance.TutorialEnded += OnEnableFeedback;
		canvas = UIIngame.Instance.GetComponentInChildren<Canvas>();
	}

	private void OnEnableFeedback()
	{
		isEnabled = true;
	}

	private void OnDisableFeedback()
	{
		isEnabled = false;
	}

	private void LevelWon()
	{
		levelComplete = true;
		isShowing = false;
		float initialDelay = 0f;
		// Names are matched with Contains because clones carry a "(Clone)" suffix.
		// StopAllCoroutines also cancels every pending sound and queued effect on this component,
		// so the banner is not held behind the old effect.
		if ((bool)curEffect && !curEffect.name.Contains(DigDugConnected.name))
		{
			StopAllCoroutines();
			UnityEngine.Object.Destroy(curEffect);
		}
		else if ((bool)curEffect && curEffect.name.Contains(DigDugConnected.name))
		{
			// The flying effect is left to finish; the banner then appears 0.2 s after that effect
			// is destroyed.
			initialDelay = 0.2f;
		}
		// isLevelComplete lets this banner pass the levelComplete check; it stays on screen for
		// 2.2 s.
		StartCoroutine(ShowFeedback(LevelComplete, 2.2f, 0f, initialDelay, isLevelComplete: true));
	}

	public void DoPlunderMania()
	{
		StartCoroutine(ShowFeedback(PlunderMania));
	}

	public void OnGameStarted()
	{
		hasGameStarted = true;
	}

	public void ShowIngredientCollected(Ingredient ingredient)
	{
		// Ignored until the GameStarted event has fired.
		if (!hasGameStarted)
		{
			return;
		}
		Sprite sprite;
		switch (ingredient)
		{
		// An unknown ingredient logs an error but still shows the banner, with no sprite.
		default:
			Debug.LogError("Sprite does not exist for ingredient!");
			sprite = null;
			break;
		case Ingredient.Cherry:
			sprite = Cherry;
			break;
		case Ingredient.ChocolateBar:
			sprite = Chocolate;
			break;
		case Ingredient.SugarBowl:
			sprite = SugarBowl;
			break;
		}
		IngredientSprite.sprite = sprite;
		StartCoroutine(DoShowIngredientCollected());
	}

	public void ShowDigDugConnectedFeedback(Vector3 position)
	{
		if (DigDugConnected == null)
		{
			return;
		}
		// Clamps the start point into the band from 10% to 71% of the viewport height, inset 4
		// units horizontally and 3 vertically, measured 1 unit in front of the camera.
		Vector3 bottomLeft = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0.1f, 1f));
		Vector3 topRight = Camera.main.ViewportToWorldPoint(new Vector3(1f, 0.71f, 1f));
		position.x = Mathf.Clamp(position.x, bottomLeft.x + 4f, topRight.x - 4f);
		position.y = Mathf.Clamp(position.y, bottomLeft.y + 3f, topRight.y - 3f);
		position.z -= 6f;
		StartCoroutine(PlayFeedbackSound("ingame_feedback"));
		// Runs at once without waiting for curEffect: the effect holds for 1.4 s, then moves with
		// a 1.3 s time scale.
		StartCoroutine(ShowFeedbackFromPositionAndMoveToCenter(DigDugConnected, position, 1.3f, 0f, 0f, 1.4f));
	}

	private IEnumerator DoShowIngredientCollected()
	{
		while (isShowing)
		{
			yield return null;
		}
		// Places the sprite 10% of the viewport below centre. The same offset goes to ShowFeedback
		// so the sprite and banner line up.
		float offset = -0.1f;
		CBAudioManager.Instance.PlaySound("ingame_ingredient-collected");
		IngredientSprite.gameObject.SetActive(value: true);
		IngredientSprite.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f + offset, 1f));
		// Yielding on the nested coroutine hides the sprite only after the banner has been
		// destroyed.
		yield return StartCoroutine(ShowFeedback(IngredientCollected, 3f, offset));
		IngredientSprite.gameObject.SetActive(value: false);
	}

	public void OnObjectDestroyed(M3BaseObject o, float scoreModifier)
	{
		if (!hasGameStarted || !isEnabled)
		{
			return;
		}
		numbersOfObjects++;
	}

	private void OnMoveComplete()
	{
		if (isEnabled)
		{
			ComboCheck();
			numbersOfObjects = 0;
		}
	}

	private void OnShuffle()
	{
		if (isEnabled)
		{
			ShuffleFeedback();
		}
	}

	private void ComboCheck()
	{
		if (!levelComplete && isEnabled)
		{
			// The tiers exclude each other because every upper bound equals the next lower bound;
			// 30 or more plays a different sound.
			if (numbersOfObjects >= SmallCombo && numbersOfObjects < MediumCombo)
			{
				StartCoroutine(PlayFeedbackSound("ingame_feedback"));
				StartCoroutine(ShowFeedback(SmallComboPrefab));
			}
			if (numbersOfObjects >= MediumCombo && numbersOfObjects < LargeCombo)
			{
				StartCoroutine(PlayFeedbackSound("ingame_feedback"));
				StartCoroutine(ShowFeedback(MediumComboPrefab));
			}
			if (numbersOfObjects >= LargeCombo && numbersOfObjects < XlargeCombo)
			{
				StartCoroutine(PlayFeedbackSound("ingame_feedback"));
				StartCoroutine(ShowFeedback(LargeComboPrefab));
			}
			if (numbersOfObjects >= XlargeCombo)
			{
				StartCoroutine(PlayFeedbackSound("ingame_mind-blowing"));
				StartCoroutine(ShowFeedback(XlargeComboPrefab));
			}
		}
	}

	private IEnumerator PlayFeedbackSound(string sound)
	{
		// The sound comes 0.3 s after the banner is requested and is skipped if EndGame.IsInvoking
		// is true at that moment.
		yield return new WaitForSeconds(0.3f);
		if (!EndGame.IsInvoking)
		{
			CBAudioManager.Instance.PlaySound(sound);
		}
	}

	public void ShuffleFeedback()
	{
		CBAudioManager.Instance.PlaySound("ingame_shuffle");
		StartCoroutine(ShowFeedback(CandyShuffle));
	}

	/// <summary>
	/// Waits one frame, then until no current effect exists, so effects are shown one after another
	/// rather than overlapping.
	/// </summary>
	public IEnumerator ShowFeedback(GameObject go, float destroyDelay = 3.2f, float offset = 0f, float initialDelay = 0f, bool isLevelComplete = false)
	{
		yield return null;
		while ((bool)curEffect)
		{
			yield return null;
		}
		yield return new WaitForSeconds(initialDelay);
		if (!isLevelComplete && levelComplete)
		{
			yield break;
		}
		isShowing = true;
		GameObject effect2 = (GameObject)UnityEngine.Object.Instantiate(go);
		curEffect = effect2;
		// Centred in the viewport, shifted vertically by offset, 2 units in front of the camera.
		// All child renderers move to the "foreground" sorting layer.
		effect2.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f + offset, 2f));
		effect2.transform.localScale = Vector3.one;
		Renderer[] componentsInChildren = effect2.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in componentsInChildren)
		{
			renderer.sortingLayerName = "foreground";
		}
		yield return new WaitForSeconds(destroyDelay);
		UnityEngine.Object.Destroy(effect2);
		isShowing = false;
	}

	/// <summary>
	/// Waits for initialDelay and then for isShowing to clear, but does not check levelComplete.
	/// Places the effect 5 units nearer the camera at the given position.
	/// </summary>
	public IEnumerator ShowFeedbackFromPosition(GameObject go, Vector3 position, float destroyDelay = 3.2f, float offset = 0f, float initialDelay = 0f)
	{
		yield return new WaitForSeconds(initialDelay);
		while (isShowing)
		{
			yield return null;
		}
		isShowing = true;
		GameObject effect2 = (GameObject)UnityEngine.Object.Instantiate(go);
		curEffect = effect2;
		effect2.transform.position = position + Vector3.back * 5f;
		effect2.transform.localScale = Vector3.one;
		Renderer[] componentsInChildren = effect2.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in componentsInChildren)
		{
			renderer.sortingLayerName = "foreground";
		}
		yield return new WaitForSeconds(destroyDelay);
		UnityEngine.Object.Destroy(effect2);
		isShowing = false;
	}

	/// <summary>
	/// Starts immediately. After moveDelay, t grows by deltaTime/moveTime up to 1.2, so with
	/// moveTime 1.3 the move lasts about 1.56 s.
	/// </summary>
	public IEnumerator ShowFeedbackFromPositionAndMoveToCenter(GameObject go, Vector3 position, float moveTime = 3.2f, float offset = 0f, float initialDelay = 0f, float moveDelay = 0f)
	{
		isShowing = true;
		GameObject effect2 = (GameObject)UnityEngine.Object.Instantiate(go);
		curEffect = effect2;
		effect2.transform.position = position + Vector3.back * 6f;
		effect2.transform.localScale = Vector3.one;
		Renderer[] componentsInChildren = effect2.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in componentsInChildren)
		{
			renderer.sortingLayerName = "foreground";
		}
		yield return new WaitForSeconds(moveDelay);
		Vector3 endPos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f + offset, 2f));
		float t = 0f;
		while ((double)t < 1.2)
		{
			t += Time.deltaTime / moveTime;
			// Lerp clamps t to 1, so the target rests at endPos for the last 0.2 of the run. The
			// effect eases toward the target by 4.5·deltaTime each frame and trails behind it.
			Vector3 pos = Vector3.Lerp(position, endPos, t);
			effect2.transform.position = Vector3.Lerp(effect2.transform.position, pos, Time.deltaTime * 4.5f);
			yield return null;
		}
		// The effect is destroyed 0.4 s after the move loop ends, and isShowing is cleared.
		yield return new WaitForSeconds(0.4f);
		UnityEngine.Object.Destroy(effect2);
		isShowing = false;
	}
}

/*
 * Runs one booster slot in the level UI. AddBooster spawns the slot's button from the prefab,
 * stores the boost type and subscribes to boost-amount and tutorial events. OnClick chooses one of
 * three paths: advance a tutorial step, toggle an active booster off, or activate the booster when
 * at least one is held. Activating any boost except ExtraMoves dims the board with an overlay and
 * places a clipping object over every grid tile; Deactivate and BoostUsed remove these again. A
 * static timestamp shared by all slots blocks clicks for a quarter second after any deactivation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIBooster : MonoBehaviour, IBoostButtonContainer {

	public IngameBoosts IngameBoost;
	
	public GameObject BoosterButtonPrefab;
	
	[HideInInspector]
	public BoostButtonUI BoosterButton;
	
	private static UIBooster curActivated;
	
	private List<GameObject> clippingObjects = new List<GameObject>();
	
	private bool TutorialIsRunning;
	
	/// <summary>
	/// Shared by every UIBooster instance, so deactivating one slot also blocks clicks on all other
	/// slots for 0.25 s.
	/// </summary>
	private static float lastDeactivate = 0;
	
	public bool isClicked { get; set; }
	
	public void AddBooster(IngameBoosts type, int num)
	{
		GameObject boosterButton = (GameObject) Instantiate(BoosterButtonPrefab);
		boosterButton.transform.SetParent(transform);
		boosterButton.transform.localPosition = Vector3.zero;
		boosterButton.transform.localScale = Vector3.one;
		
		BoosterButton = boosterButton.GetComponent<BoostButtonUI>();
		BoosterButton.SetBoost(type);
		
		IngameBoost = type;
		
		BoostManager.BoostUpdated += OnBoostUpdated;
		TutorialManager.Instance.TutorialStarted += OnTutorialStarted;
		TutorialManager.Instance.TutorialEnded += OnTutorialEnded;
	}
	
	private void OnTutorialEnded()
	{
		TutorialIsRunning = false;
	}
	
	private void OnTutorialStarted()
	{
		TutorialIsRunning = true;
	}
	
	private void OnBoostUpdated(bool success)
	{
		BoosterButton.UpdateAmount();
	}
	
	public void BoostUsed()
	{
		RemoveEffect();
		Deactivate();
	}
	
	public void Deactivate()
	{
		BoosterButton.Deactivate();
		RemoveEffect();
		isClicked = false;
		lastDeactivate = Time.time;
	}
	
	private void AddEffect()
	{
		UIBoosts uiBoosters = GetComponentInParent<UIBoosts>();
	
		uiBoosters.BoosterOverlay.SetActive(true);
		uiBoosters.BoosterOverlay.transform.SetAsLastSibling();
		
		uiBoosters.BoostSparkle.SetActive(true);
		uiBoosters.BoostSparkle.transform.SetAsLastSibling();
		
		// The booster panel is raised after the overlay and sparkle, so it draws above the dimmed
		// board.
		transform.parent.transform.SetAsLastSibling();
		
		foreach (M3BaseTile tile in Match3Grid.Instance.grid.ToTileList())
		{
			// Each tile position is projected through the main camera to screen space and back
			// through the UI camera, so each clipping object sits over its tile on screen; z is
			// then fixed at 90.
			Vector3 tilePos = Camera.main.WorldToScreenPoint(tile.transform.position);
			Vector3 worldPos = UIIngame.Instance.UICamera.ScreenToWorldPoint(tilePos);
			worldPos.z = 90;
			
			GameObject clippingObject = (GameObject)Instantiate(Resources.Load("UIClippingObject"), worldPos, Quaternion.identity);
			clippingObject.transform.localScale = Vector3.one * 0.9f;
			clippingObjects.Add(clippingObject);
		}
	}
	
	private void RemoveEffect()
	{
		UIBoosts uiBoosters = GetComponentInParent<UIBoosts>();
		if (uiBoosters != null)
		{
			uiBoosters.BoosterOverlay.SetActive(false);
		}
		
		foreach (GameObject clippingObject in clippingObjects)
		{
			Destroy(clippingObject);
		}
		
		clippingObjects.Clear();
		
		ShowStarParticleEffect();
	}

	public bool OnClick()
	{
		// While grid input is blocked, the click is consumed without activating anything. During a
		// tutorial it first grants one boost if none is held, then advances the tutorial state.
		if (!Match3Grid.Instance.UserInputAllowed())
		{
			if (TutorialIsRunning)
			{
				if (CBBoostManager.Instance.GetAmountOfBoosts(IngameBoost) < 1)
				{
					Assets.Account.Account.Instance.User.AddBoost(IngameBoost.Id());
				}
		
				TutorialManager.Instance.NextState();
			}
			return true;
		}
		
		// Debounce example: with lastDeactivate at 10.0, a click at 10.2 is rejected (10.0 > 9.95)
		// and a click at 10.3 passes.
		if (!IngameBoost.IsUnlocked() || lastDeactivate > Time.time - 0.25f)
		{
			return false;
		}
		
		// A click on a slot that is already active turns it off and reports false.
		if (isClicked && lastDeactivate < Time.time - 0.25f)
		{
			Deactivate();
			return false;
		}
		
		if (CBBoostManager.Instance.GetAmountOfBoosts(IngameBoost) > 0)
		{
			Activate(IngameBoost);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The three score-panel stars stop their particle effects while a board-targeting boost is
	/// active; RemoveEffect turns them back on.
	/// </summary>
	private static void HideStarParticleEffect()
	{
		UIScorePanelStar[] stars = new UIScorePanelStar[] { UIIngame.Instance.UIScorePanel.Star1, UIIngame.Instance.UIScorePanel.Star2, UIIngame.Instance.UIScorePanel.Star3 };
	
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].ShutDownParticleEffect = true;
		}
	}
	
	private static void ShowStarParticleEffect()
	{
		UIScorePanelStar[] stars = new UIScorePanelStar[] { UIIngame.Instance.UIScorePanel.Star1, UIIngame.Instance.UIScorePanel.Star2, UIIngame.Instance.UIScorePanel.Star3 };
	
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].ShutDownParticleEffect = false;
		}	
	}
	
	public void ActivateTutorialBooster(IngameBoosts boost)
	{
		isClicked = true;
	
		CBBoostManager.Instance.ActivateBoost(IngameBoost);
		BoosterButton.Activate();
		
		CBAudioManager.Instance.PlaySound("booster_ingame-applybooster");
	}
	
	public void Activate(IngameBoosts boost)
	{
		isClicked = true;
		
		BoosterButton.Activate();
		
		CBBoostManager.Instance.ActivateBoost(boost);		
		
		// ExtraMoves plays its own sound and, if the avatar is shown, a happy animation. It skips
		// the overlay and leaves the star particles on.
		if (boost == IngameBoosts.ExtraMoves)
		{
			CBAudioManager.Instance.PlaySound("booster_5newmoves");
			
			Transform ellie = UIIngame.Instance.AvatarPanel.Ellie;
			if (ellie.gameObject.activeSelf)
				ellie.GetComponent<Animator>().SetTrigger("OverrideHappy");
		}
		else
		{
			CBAudioManager.Instance.PlaySound("booster_ingame-applybooster");
			
			HideStarParticleEffect();
		}
		
		if (boost != IngameBoosts.ExtraMoves)
			AddEffect();
	}
	
	private void OnDestroy()
	{
		BoostManager.BoostUpdated -= OnBoostUpdated;
	}
	
	public void UpdateAmount()
	{
		if (IngameBoost == IngameBoosts.None)
			return;
		
		BoosterButton.UpdateAmount();
	}
}

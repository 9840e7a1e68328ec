/*
 * Drives one bowl of the baking mechanic. While its recipe is idle, the bowl accepts dragged
 * ingredients. While the recipe bakes, it shows a filled bowl with a countdown and a price, and
 * the player can pay to finish early or collect the finished recipe. Set stores the recipe that
 * Update, OnDrop and OnClick read, and it registers the bowl with each IngredientUI. A drop adds
 * the ingredient to RecipeUI's collected list and tells the matching IngredientUI to animate into
 * this bowl; once every ingredient is in, the recipe is created. Coroutines fade a glow overlay in
 * and out while the bowl swaps looks, and two flags block repeated clicks meanwhile:
 * actionInProgress for this bowl and SecondaryMechanicUI.ActionInProgress for all bowls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Account;
using UnityEngine;
using UnityEngine.UI;

public class IngredientBowlUI : MonoBehaviour
{
	private const float glowSpeedModifier = 2.5f;

	public RecipeUI RecipeUI;

	public SecondaryMechanicUI SecondaryMechanicUI;

	public GameObject ProgressContainer;

	public Text TimeLeft;

	private Recipe recipe;

	/// <summary>
	/// Booster from the recipe's definition; GetProduct turns it into the product that sets the
	/// finish price.
	/// </summary>
	private IngameBoosts recipeType;

	public List<IngredientUI> Ingredients;

	public GameObject EmptyBowl;

	public GameObject FilledBowl;

	private float bowlGlowAlpha;

	/// <summary>
	/// Glow pulse phase in radians, kept within 0 to π. The alpha is 0.8 × sin of it, so 0 and π
	/// are dark and π/2 is brightest.
	/// </summary>
	private float currentGlowState;

	public Image GlowingBowl;

	public Image GlowingBowlTransition;

	public GameObject DropIngredientParticle;

	public GameObject CookingParticle;

	public GameObject PriceObject;

	public Text PriceText;

	/// <summary>
	/// Set by OnHoverEnter and OnHoverExit. It only enlarges the bowl when the dragged ingredient
	/// is also one the idle recipe needs.
	/// </summary>
	private bool isHovered;

	/// <summary>
	/// Click lock for this bowl. OnClick sets it, ShowProgressCoroutine holds it through the fill
	/// animation, and RemoveActionDelayed clears it after a delay.
	/// </summary>
	private bool actionInProgress;

	/// <summary>
	/// Rebuilds the bowl from the recipe's state. A baking recipe gets the filled bowl, countdown
	/// and price; any other state gets the empty bowl. Each IngredientUI also registers this bowl
	/// with its drop count reset to 0.
	/// </summary>
	public void Set(Recipe recipe)
	{
		this.recipe = recipe;
		recipeType = Recipes.RecipeDefinitions[recipe.Type].Booster;
		actionInProgress = false;
		// In the tutorial the price reads 0, which matches OnClick granting the tutorial reward
		// without charging.
		PriceText.text = ((!TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying) ? GetProduct().Cost.ToString() : "0");
		foreach (IngredientUI ingredientUI in Ingredients)
		{
			ingredientUI.Set(base.gameObject);
		}
		if (recipe.GetState() == RecipeState.Baking)
		{
			ProgressContainer.gameObject.SetActive(value: true);
			// D2 pads each part, so 1 h 5 min 9 s reads 01:05:09.
			TimeLeft.text = $"{recipe.TimeLeft().Hours:D2}:{recipe.TimeLeft().Minutes:D2}:{recipe.TimeLeft().Seconds:D2}";
			FilledBowl.SetActive(value: true);
			EmptyBowl.SetActive(value: false);
			PriceObject.SetActive(value: true);
		}
		else
		{
			EmptyBowl.SetActive(value: true);
			FilledBowl.SetActive(value: false);
			ProgressContainer.SetActive(value: false);
			PriceObject.SetActive(value: false);
		}
		GlowingBowlTransition.gameObject.SetActive(value: false);
	}

	private void Update()
	{
		if (recipe == null)
		{
			return;
		}
		if (recipe.GetState() == RecipeState.Baking)
		{
			TimeLeft.text = $"{recipe.TimeLeft().Hours:D2}:{recipe.TimeLeft().Minutes:D2}:{recipe.TimeLeft().Seconds:D2}";
		}
		// While a needed ingredient is dragged and the recipe is idle, the phase grows at 2.5
		// rad/s and wraps to 0 past π. That makes the glow pulse about every 1.26 s.
		if (SecondaryMechanicUI.ActiveIngredient > Ingredient.None && RecipeUI.NeedsIngredient(SecondaryMechanicUI.ActiveIngredient) && recipe.GetState() == RecipeState.Idle)
		{
			currentGlowState += Time.deltaTime * 2.5f;
		}
		else if (currentGlowState > 0f)
		{
			// If the pulse must stop while still rising, the phase is mirrored to π minus itself.
			// The sine is unchanged, so brightness doesn't jump, but the glow now fades out. For
			// example, 0.5 becomes about 2.64 (alpha about 0.38), which reaches π and resets in
			// about 0.2 s.
			if ((double)currentGlowState < Math.PI / 2.0)
			{
				currentGlowState = (float)Math.PI - currentGlowState;
			}
			currentGlowState += Time.deltaTime * 2.5f;
		}
		if (currentGlowState < 0f)
		{
			currentGlowState = 0f;
		}
		if ((double)currentGlowState > Math.PI)
		{
			currentGlowState = 0f;
		}
		// Mathf.Lerp clamps t, and sin is non-negative on 0 to π, so alpha stays within 0 to 0.8.
		bowlGlowAlpha = Mathf.Lerp(0f, 0.8f, (float)Math.Sin(currentGlowState));
		GlowingBowl.color = new Color(255f, 255f, 255f, bowlGlowAlpha);
		// A hovered valid target eases its scale toward 1.2, anything else toward 1. A factor of
		// deltaTime × 12 closes about 20% of the gap per frame at 60 fps.
		if (isHovered && SecondaryMechanicUI.ActiveIngredient > Ingredient.None && RecipeUI.NeedsIngredient(SecondaryMechanicUI.ActiveIngredient) && recipe.GetState() == RecipeState.Idle)
		{
			RectTransform bowlRect = GetComponent<RectTransform>();
			float scale = Mathf.Lerp(bowlRect.localScale.x, 1.2f, Time.deltaTime * 12f);
			bowlRect.localScale = new Vector3(scale, scale, 1f);
		}
		else
		{
			RectTransform bowlRect = GetComponent<RectTransform>();
			float scale = Mathf.Lerp(bowlRect.localScale.x, 1f, Time.deltaTime * 12f);
			bowlRect.localScale = new Vector3(scale, scale, 1f);
		}
	}

	/// <summary>
	/// Handles an ingredient released over this bowl, and only while the recipe is idle.
	/// </summary>
	public void OnDrop()
	{
		if (recipe.GetState() != RecipeState.Idle)
		{
			return;
		}
		// Only an ingredient the recipe still needs is added, but the completion checks below run
		// after any drop.
		if (RecipeUI.NeedsIngredient(SecondaryMechanicUI.ActiveIngredient))
		{
			// The shared help pointer is turned off when the first bowl takes a drop while
			// ShowHelpPointerTwo is set, or the second bowl while ShowHelpPointerOne is set.
			if (this == (UnityEngine.Object)(object)SecondaryMechanicUI.Bowl1 && SecondaryMechanicManager.Instance.ShowHelpPointerTwo)
			{
				SecondaryMechanicManager.Instance.ShowHelpPointer = false;
			}
			if (this == (UnityEngine.Object)(object)SecondaryMechanicUI.Bowl2 && SecondaryMechanicManager.Instance.ShowHelpPointerOne)
			{
				SecondaryMechanicManager.Instance.ShowHelpPointer = false;
			}
			StartCoroutine(PlayDropIngredientParticle());
			RecipeUI.CollectedIngredients.Add(SecondaryMechanicUI.ActiveIngredient);
			RecipeUI.UpdateIngredients();
			// GetIngredientIndex throws for anything but Cherry, ChocolateBar and SugarBowl, and
			// the Ingredients list order must match its indices.
			Ingredients[GetIngredientIndex(SecondaryMechanicUI.ActiveIngredient)].IngredientDropped(base.gameObject);
			SecondaryMechanicUI.MarshallAnimator.SetTrigger("Flip");
		}
		// In the tutorial a full bowl bakes through CreateOffline and switches straight to the
		// progress look. The early return skips the help pointer refresh and the ActiveIngredient
		// reset below.
		if (RecipeUI.HasCollectedAllIngredients() && TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
		{
			CBAudioManager.Instance.PlaySound("bakery_timer-start", 0f, 0.5f);
			recipe.CreateOffline(14400);
			ShowProgress();
			return;
		}
		// Outside the tutorial, a full bowl goes to recipe.Create only when HasEnoughIngredients
		// also holds.
		if (RecipeUI.HasCollectedAllIngredients() && recipe.HasEnoughIngredients())
		{
			CBAudioManager.Instance.PlaySound("bakery_timer-start", 0f, 0.5f);
			SecondaryMechanicManager.Instance.ShowHelpPointer = false;
			recipe.Create(this);
		}
		ShowHelpPointer();
		// Ends the drag so Update stops the glow and the hover scaling.
		SecondaryMechanicUI.ActiveIngredient = Ingredient.None;
	}

	/// <summary>
	/// Points at, at most, one ingredient: the first the recipe still needs, checked in the order
	/// sugar, cherry, chocolate. ShowHelpPointerOne and ShowHelpPointerTwo choose which variant of
	/// that pointer appears. When the manager's pointer is off, the three flags are cleared and the
	/// pointer objects are left as they are.
	/// </summary>
	private void ShowHelpPointer()
	{
		if (!SecondaryMechanicManager.Instance.ShowHelpPointer)
		{
			SecondaryMechanicUI.ShowHelpPointerSugar = false;
			SecondaryMechanicUI.ShowHelpPointerCherry = false;
			SecondaryMechanicUI.ShowHelpPointerChocolate = false;
			return;
		}
		bool showSugarPointer = RecipeUI.NeedsIngredient(Ingredient.SugarBowl);
		bool showCherryPointer = !showSugarPointer && RecipeUI.NeedsIngredient(Ingredient.Cherry);
		bool showChocolatePointer = !showCherryPointer && !showSugarPointer && RecipeUI.NeedsIngredient(Ingredient.ChocolateBar);
		SecondaryMechanicUI.ShowHelpPointerSugar = showSugarPointer;
		SecondaryMechanicUI.HelpPointerOne.SetActive(SecondaryMechanicManager.Instance.ShowHelpPointerOne && showSugarPointer);
		SecondaryMechanicUI.HelpPointerTwo.SetActive(SecondaryMechanicManager.Instance.ShowHelpPointerTwo && showSugarPointer);
		SecondaryMechanicUI.ShowHelpPointerCherry = showCherryPointer;
		SecondaryMechanicUI.HelpPointerCherryOne.SetActive(SecondaryMechanicManager.Instance.ShowHelpPointerOne && showCherryPointer);
		SecondaryMechanicUI.HelpPointerCherryTwo.SetActive(SecondaryMechanicManager.Instance.ShowHelpPointerTwo && showCherryPointer);
		SecondaryMechanicUI.ShowHelpPointerChocolate = showChocolatePointer;
		SecondaryMechanicUI.HelpPointerChocolateOne.SetActive(SecondaryMechanicManager.Instance.ShowHelpPointerOne && showChocolatePointer);
		SecondaryMechanicUI.HelpPointerChocolateTwo.SetActive(SecondaryMechanicManager.Instance.ShowHelpPointerTwo && showChocolatePointer);
	}

	private IEnumerator PlayDropIngredientParticle()
	{
		CBAudioManager.Instance.PlaySound("bakery_ingrediense-to-bowl", 0f, 0.5f);
		DropIngredientParticle.SetActive(value: true);
		// The drop particle stays on for 1 s, then is hidden.
		yield return new WaitForSeconds(1f);
		DropIngredientParticle.SetActive(value: false);
	}

	private int GetIngredientIndex(Ingredient ingredient)
	{
		// None and any other value throw, so callers may only pass an ingredient that has a slot.
		return ingredient switch
		{
			Ingredient.Cherry => 0, 
			Ingredient.ChocolateBar => 1, 
			Ingredient.SugarBowl => 2, 
			_ => throw new Exception("Unkown ingredient"), 
		};
	}

	public void OnHoverEnter()
	{
		isHovered = true;
	}

	public void OnHoverExit()
	{
		isHovered = false;
	}

	/// <summary>
	/// Zeroes this bowl's pending drop count on each IngredientUI, so those ingredients stop being
	/// subtracted from the shown amounts. Then it plays the empty-to-filled transition.
	/// </summary>
	public void ShowProgress()
	{
		using (List<IngredientUI>.Enumerator enumerator = Ingredients.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				IngredientUI current = enumerator.Current;
				current.ClearDropCount(base.gameObject);
			}
		}
		StartCoroutine(ShowProgressCoroutine());
	}

	/// <summary>
	/// Rolls the bowl back after a failed create. Cleared drop counts and refreshed amounts show
	/// the ingredients as available again, RecipeUI is rebuilt from the recipe, and a not-connected
	/// popup opens.
	/// </summary>
	public void CreateFailed()
	{
		using (List<IngredientUI>.Enumerator enumerator = Ingredients.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				IngredientUI current = enumerator.Current;
				current.ClearDropCount(base.gameObject);
				current.UpdateAmount();
			}
		}
		RecipeUI.Set(recipe);
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
		ConnectionInfo component = gameObject.GetComponent<ConnectionInfo>();
		component.Show(ConnectionType.NotConnected, false, string.Empty);
	}

	/// <summary>
	/// Holds the click lock through the whole sequence. After 0.3 s the overlay fades in over 0.5
	/// s, the filled bowl, countdown and price appear at full glow, the overlay fades out over 0.5
	/// s, and the lock is released 0.2 s later.
	/// </summary>
	private IEnumerator ShowProgressCoroutine()
	{
		actionInProgress = true;
		yield return new WaitForSeconds(0.3f);
		CBAudioManager.Instance.PlaySound("bakery_bowl-full", base.transform.position, 0f, 0.5f, 0f, nonRandomOffset: false, 128);
		float dt = 0f;
		RectTransform EmptyBowlRect = EmptyBowl.GetComponent<RectTransform>();
		RectTransform FilledBowlRect = FilledBowl.GetComponent<RectTransform>();
		GlowingBowlTransition.color = new Color(255f, 255f, 255f, 0f);
		GlowingBowlTransition.gameObject.SetActive(value: true);
		while (dt <= 0.5f)
		{
			float t = dt / 0.5f;
			// Sine easing starts fast and slows at the top; halfway, t = sin(π/4) ≈ 0.71 gives
			// alpha ≈ 0.57.
			t = Mathf.Sin(t * ((float)Math.PI / 2f));
			float a = Mathf.Lerp(0f, 0.8f, t);
			GlowingBowlTransition.color = new Color(255f, 255f, 255f, a);
			dt += Time.deltaTime;
			yield return null;
		}
		EmptyBowl.SetActive(value: false);
		EmptyBowlRect.localScale = Vector3.one;
		dt = 0f;
		FilledBowlRect.localScale = Vector3.one;
		FilledBowl.SetActive(value: true);
		ProgressContainer.gameObject.SetActive(value: true);
		// Update rewrites this text every frame while the recipe is baking.
		TimeLeft.text = string.Format("{0}:{1}:{2}", recipe.TimeLeft().Hours, recipe.TimeLeft().Minutes, recipe.TimeLeft().Seconds);
		PriceObject.SetActive(value: true);
		while (dt <= 0.5f)
		{
			float t2 = dt / 0.5f;
			// 1 − cos easing starts slow and speeds up; halfway, t ≈ 0.29 leaves alpha ≈ 0.57.
			t2 = 1f - Mathf.Cos(t2 * ((float)Math.PI / 2f));
			float a2 = Mathf.Lerp(0.8f, 0f, t2);
			GlowingBowlTransition.color = new Color(255f, 255f, 255f, a2);
			dt += Time.deltaTime;
			yield return null;
		}
		FilledBowlRect.localScale = Vector3.one;
		FilledBowl.SetActive(value: true);
		EmptyBowl.SetActive(value: false);
		StartCoroutine(RemoveActionDelayed());
	}

	/// <summary>
	/// A finished recipe is collected and a baking one is finished early; the lock is set before
	/// the state is checked.
	/// </summary>
	public void OnClick()
	{
		if (actionInProgress)
		{
			return;
		}
		actionInProgress = true;
		if (recipe.GetState() == RecipeState.Finished)
		{
			recipe.Collect();
		}
		else
		{
			if (recipe.GetState() != RecipeState.Baking)
			{
				return;
			}
			// The tutorial finish is free. The price is hidden, one ColorBomb is granted, the
			// completion callback runs and the tutorial advances.
			if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
			{
				ProgressContainer.SetActive(value: false);
				PriceObject.SetActive(value: false);
				Assets.Account.Account.Instance.User.AddBoost(IngameBoosts.ColorBomb.Id(), null, 1);
				if (SecondaryMechanicManager.Instance.RecipieCompletedCallback != null)
				{
					SecondaryMechanicManager.Instance.RecipieCompletedCallback(recipe);
				}
				TutorialManager.Instance.CurrentState.Next();
				StartCoroutine(RemoveActionDelayed());
			}
			else if (Application.internetReachability == NetworkReachability.NotReachable || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
			{
				Debug.Log("connection info show");
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
				ConnectionInfo component = gameObject.GetComponent<ConnectionInfo>();
				component.Show(ConnectionType.NotConnected, false, string.Empty);
				StartCoroutine(RemoveActionDelayed());
			}
			else
			{
				IProduct product = GetProduct();
				if (Assets.Account.Account.Instance.Shop.CanAfford(product))
				{
					// SecondaryMechanicUI.ActionInProgress is shared between bowls, so only one
					// finish animation starts at a time.
					if (!SecondaryMechanicUI.ActionInProgress)
					{
						StartCoroutine(RecipeCompleteCoroutine());
					}
				}
				else
				{
					// If the player can't afford it, the lock is held for 1.5 s while the coin
					// shop opens. BuyCoinsCallback resumes the finish after a purchase.
					StartCoroutine(RemoveActionDelayed(1.5f));
					ShowBuyCoinsPopup(BuyCoinsCallback);
				}
			}
		}
	}

	/// <summary>
	/// Opens the coin shop inside SecondaryMechanicUI on top of its siblings and returns it. The
	/// cooking particle stays hidden until BuyCoinsCallback turns it back on, and a given callback
	/// runs on purchase completion.
	/// </summary>
	public GameObject ShowBuyCoinsPopup(Action callback = null)
	{
		CookingParticle.SetActive(value: false);
		GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("popups/BuyCoinsCanvas"));
		BuyCoinsPopup component = obj.GetComponent<BuyCoinsPopup>();
		obj.transform.SetParent(SecondaryMechanicUI.transform);
		obj.transform.SetAsLastSibling();
		component.ShowCoinsPanel();
		obj.GetComponent<BuyCoinsPopup>().SetButton(component.CoinsPanel);
		RectTransform popupRect = obj.GetComponent<RectTransform>();
		popupRect.localPosition = Vector3.zero;
		popupRect.localScale = Vector3.one;
		// Puts the popup's edges 5 units outside its anchor rectangle on every side.
		popupRect.offsetMax = new Vector2(5f, 5f);
		popupRect.offsetMin = new Vector2(-5f, -5f);
		if (callback != null)
		{
			component.SetPurchaseCompleteCallback(callback);
		}
		obj.transform.SetAsLastSibling();
		return obj;
	}

	public void BuyCoinsCallback()
	{
		CookingParticle.SetActive(value: true);
		IProduct product = GetProduct();
		// Affordability is checked again because the purchase may not cover the price.
		if (Assets.Account.Account.Instance.Shop.CanAfford(product))
		{
			StartCoroutine(RecipeCompleteCoroutine());
		}
	}

	/// <summary>
	/// Takes the shared lock and fades the overlay in. At full glow it hides the countdown and
	/// price and swaps back to the empty bowl, then fades out and calls recipe.Complete. The shared
	/// lock isn't released here; CompleteFailed releases it.
	/// </summary>
	private IEnumerator RecipeCompleteCoroutine()
	{
		SecondaryMechanicUI.ActionInProgress = true;
		float dt = 0f;
		RectTransform FilledBowlRect = FilledBowl.GetComponent<RectTransform>();
		GlowingBowlTransition.color = new Color(255f, 255f, 255f, 0f);
		GlowingBowlTransition.gameObject.SetActive(value: true);
		while (dt <= 0.5f)
		{
			float t = dt / 0.5f;
			t = Mathf.Sin(t * ((float)Math.PI / 2f));
			float a = Mathf.Lerp(0f, 0.8f, t);
			GlowingBowlTransition.color = new Color(255f, 255f, 255f, a);
			dt += Time.deltaTime;
			yield return null;
		}
		ProgressContainer.gameObject.SetActive(value: false);
		PriceObject.SetActive(value: false);
		FilledBowl.SetActive(value: false);
		EmptyBowl.SetActive(value: true);
		dt = 0f;
		while (dt <= 0.5f)
		{
			float t2 = dt / 0.5f;
			t2 = 1f - Mathf.Cos(t2 * ((float)Math.PI / 2f));
			float a2 = Mathf.Lerp(0.8f, 0f, t2);
			GlowingBowlTransition.color = new Color(255f, 255f, 255f, a2);
			dt += Time.deltaTime;
			yield return null;
		}
		FilledBowlRect.localScale = Vector3.one;
		recipe.Complete(this);
	}

	/// <summary>
	/// Releases this bowl's click lock after the delay, 0.2 s by default.
	/// </summary>
	private IEnumerator RemoveActionDelayed(float delay = 0.2f)
	{
		yield return new WaitForSeconds(delay);
		actionInProgress = false;
	}

	/// <summary>
	/// Shows the not-connected popup, releases both the bowl's lock and the shared one, and
	/// rebuilds the bowl through Set.
	/// </summary>
	public void CompleteFailed()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
		ConnectionInfo component = gameObject.GetComponent<ConnectionInfo>();
		component.Show(ConnectionType.NotConnected, false, string.Empty);
		StartCoroutine(RemoveActionDelayed());
		Set(recipe);
		SecondaryMechanicUI.ActionInProgress = false;
	}

	private IProduct GetProduct()
	{
		// Feeds the price in Set and the affordability checks. CherryBomb and ColorBomb recipes
		// cost FinishRecipe2, and every other booster costs FinishRecipe1.
		return recipeType switch
		{
			IngameBoosts.CherryBomb => CandyBanditProducts.FinishRecipe2, 
			IngameBoosts.ColorBomb => CandyBanditProducts.FinishRecipe2, 
			IngameBoosts.TwoExtraMoves => CandyBanditProducts.FinishRecipe1, 
			_ => CandyBanditProducts.FinishRecipe1, 
		};
	}
}

/*
 * Shows one ingredient's stock and lets it be dragged onto bowls. The shown amount is the
 * manager's stock minus the drops still pending in every bowl, counted per bowl in dropCounts. A
 * drag sets SecondaryMechanicUI.ActiveIngredient and moves a ghost image with the pointer. A bowl
 * that accepts the drop calls IngredientDropped, which animates the ghost into it and raises that
 * bowl's count. Set must register a bowl before IngredientDropped or ClearDropCount uses it, since
 * both index dropCounts directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class IngredientUI : MonoBehaviour
{
	public int IngredientEnum;

	private Ingredient ingredient;

	public GameObject AskFriendButton;

	public GameObject MovableIngredient;

	public SecondaryMechanicUI SecondaryMechanicUI;

	public Text Amount;

	/// <summary>
	/// Last stock read by Update; a change triggers UpdateAmount.
	/// </summary>
	private int ingredientAmount;

	/// <summary>
	/// Ingredients dropped into each bowl and not yet cleared by that bowl's ClearDropCount or Set.
	/// </summary>
	private Dictionary<GameObject, int> dropCounts = new Dictionary<GameObject, int>();

	public void Set(GameObject bowl)
	{
		ingredient = (Ingredient)IngredientEnum;
		if (!dropCounts.ContainsKey(bowl))
		{
			dropCounts.Add(bowl, 0);
		}
		// Registering a bowl again resets its count to 0.
		dropCounts[bowl] = 0;
		Amount.text = string.Empty + SecondaryMechanicManager.GetAmountOfIngredient(ingredient);
		if (SecondaryMechanicManager.GetAmountOfIngredient(ingredient) <= 0)
		{
			Amount.gameObject.SetActive(value: false);
		}
	}

	public void Update()
	{
		if (ingredientAmount != SecondaryMechanicManager.GetAmountOfIngredient(ingredient))
		{
			ingredientAmount = SecondaryMechanicManager.GetAmountOfIngredient(ingredient);
			UpdateAmount();
		}
	}

	public void UpdateAmount()
	{
		// For example, a stock of 3 with 2 dropped in one bowl and 1 in another leaves 0, which
		// hides the amount and shows the ask-friends button.
		int dropped = dropCounts.Sum((KeyValuePair<GameObject, int> d) => d.Value);
		Amount.text = string.Empty + (SecondaryMechanicManager.GetAmountOfIngredient(ingredient) - dropped);
		if (SecondaryMechanicManager.GetAmountOfIngredient(ingredient) - dropped <= 0)
		{
			AskFriendButton.SetActive(value: true);
			Amount.gameObject.SetActive(value: false);
		}
		else
		{
			AskFriendButton.SetActive(value: false);
			Amount.gameObject.SetActive(value: true);
		}
	}

	public void OnDrag()
	{
		int dropped = dropCounts.Sum((KeyValuePair<GameObject, int> d) => d.Value);
		// A drag only starts while some of the ingredient is left after pending drops.
		if (SecondaryMechanicManager.GetAmountOfIngredient(ingredient) - dropped > 0)
		{
			SecondaryMechanicUI.ActiveIngredient = ingredient;
			MovableIngredient.SetActive(value: true);
			RectTransform component = MovableIngredient.GetComponent<RectTransform>();
			// The pointer is converted through the UI camera, and the ghost keeps its own z.
			Vector3 vector = WorldMapUI.Instance.UICamera.ScreenToWorldPoint(Input.mousePosition);
			component.position = new Vector3(vector.x, vector.y, component.position.z);
		}
	}

	public void OnDragEnd()
	{
		if (SecondaryMechanicManager.GetAmountOfIngredient(ingredient) > 0)
		{
			StartCoroutine(OnDragEndCoroutine());
		}
	}

	private IEnumerator OnDragEndCoroutine()
	{
		// The 0.1 s wait keeps ActiveIngredient set briefly after release, before the ghost is
		// reset and hidden.
		yield return new WaitForSeconds(0.1f);
		RectTransform rect = MovableIngredient.GetComponent<RectTransform>();
		rect.position = new Vector3(0f, 0f, rect.position.z);
		MovableIngredient.SetActive(value: false);
		SecondaryMechanicUI.ActiveIngredient = Ingredient.None;
	}

	public void IngredientDropped(GameObject bowl)
	{
		StartCoroutine(IngredientDroppedCoroutine(bowl));
	}

	private IEnumerator IngredientDroppedCoroutine(GameObject bowl)
	{
		float dt = 0f;
		RectTransform rect = MovableIngredient.GetComponent<RectTransform>();
		float posX = rect.position.x;
		float posY = rect.position.y;
		// Over 0.2 s the ghost shrinks from full size to 0 while moving straight from its release
		// point to the bowl.
		while (dt <= 0.2f)
		{
			float progress = dt / 0.2f;
			float scale = Mathf.Lerp(1f, 0f, progress);
			rect.localScale = new Vector3(scale, scale, scale);
			float x = Mathf.Lerp(posX, bowl.transform.position.x, progress);
			float y = Mathf.Lerp(posY, bowl.transform.position.y, progress);
			rect.position = new Vector3(x, y, rect.position.z);
			dt += Time.deltaTime;
			yield return null;
		}
		// The count rises only after the animation, so the following UpdateAmount shows the
		// lowered amount.
		dropCounts[bowl]++;
		rect.position = new Vector3(0f, 0f, rect.position.z);
		rect.localScale = Vector3.one;
		MovableIngredient.SetActive(value: false);
		UpdateAmount();
	}

	public void ClearDropCount(GameObject bowl)
	{
		dropCounts[bowl] = 0;
	}

	public void AskFriends()
	{
		int dropped = dropCounts.Sum((KeyValuePair<GameObject, int> d) => d.Value);
		// Asking friends only works once nothing of this ingredient is left.
		if (SecondaryMechanicManager.GetAmountOfIngredient(ingredient) - dropped <= 0)
		{
			SecondaryMechanicUI.AskFriends(ingredient);
		}
	}
}

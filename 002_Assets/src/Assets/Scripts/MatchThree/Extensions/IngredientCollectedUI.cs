/*
 * Lists collected ingredients in a popup: Set clones the IngredientItem template once per
 * dictionary entry into IngredientContainer. Closing unpauses the match-three grid before the base
 * close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class IngredientCollectedUI : UIBasePopupMenu
{
	public GameObject IngredientItem;

	public Transform IngredientContainer;

	public void Set(System.Collections.Generic.Dictionary<Ingredient, int> ingredients)
	{
		for (int i = 0; i < ingredients.Count; i++)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(IngredientItem, Vector3.zero, Quaternion.identity);
			gameObject.transform.SetParent(IngredientContainer);
			// Entries run right to left, 110 units apart; the third sits at x = −220.
			gameObject.transform.localPosition = new Vector3(-i * 110, 0f);
			CollectedIngredientUI component = gameObject.GetComponent<CollectedIngredientUI>();
			KeyValuePair<Ingredient, int> keyValuePair = ingredients.ElementAt(i);
			component.Set(keyValuePair.Key, keyValuePair.Value);
		}
		// Hidden only after cloning, so the copies come from an active template.
		IngredientItem.SetActive(value: false);
		// Under debug autoplay the popup closes at once, which also unpauses the grid.
		if (InGameDebug.AutoPlay)
		{
			Close();
		}
	}

	public override void Close()
	{
		Match3Grid.Instance.UnPauseGame();
		base.Close();
	}
}

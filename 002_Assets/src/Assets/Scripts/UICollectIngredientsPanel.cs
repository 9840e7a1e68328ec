/*
 * Counts the ingredients this panel has received, starting from zero, and shows the running total.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICollectIngredientsPanel : MonoBehaviour {

	public Text Amount;
	private int numIngredients;
	
	public void AddIngredient()
	{
		++numIngredients;
		Amount.text = "x" + numIngredients;
	}
}

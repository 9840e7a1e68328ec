using UnityEngine;
using UnityEngine.UI;

// One ingredient collected in a level, with how many (IngredientCollectedUI lists them).
public class CollectedIngredientUI : MonoBehaviour
{
	public GameObject ChocolateBar;
	public GameObject Cherry;
	public GameObject SugarBowl;
	public Text Amount;

	public void Set(Ingredient ingredient, int amount)
	{
		if (ChocolateBar != null) ChocolateBar.SetActive(ingredient == Ingredient.ChocolateBar);
		if (Cherry != null) Cherry.SetActive(ingredient == Ingredient.Cherry);
		if (SugarBowl != null) SugarBowl.SetActive(ingredient == Ingredient.SugarBowl);
		if (Amount != null) Amount.text = "x" + amount;
	}
}

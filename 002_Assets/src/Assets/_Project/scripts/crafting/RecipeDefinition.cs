using System.Collections.Generic;

// A kind of recipe (Recipes.RecipeDefinitions): the ingredients it needs and the booster it bakes.
public class RecipeDefinition
{
	public List<KeyValuePair<Ingredient, int>> NeededIngredients = new List<KeyValuePair<Ingredient, int>>();
	public IngameBoosts Booster;
}

/*
 * A static table that maps recipe type numbers to the ingredients a recipe needs and the booster
 * it produces; Recipe's constructors read it.
 */
using System.Collections.Generic;

public static class Recipes
{
    /// <summary>
    /// Each type adds one ingredient to the one before: 3 sugar bowls give TwoExtraMoves, adding 2
    /// cherries gives CherryBomb, and adding 1 chocolate bar gives ColorBomb. No list exceeds three
    /// entries, which matches RecipeUI's three rows.
    /// </summary>
    public static Dictionary<int, RecipeDefinition> RecipeDefinitions = new Dictionary<int, RecipeDefinition>
    {
        {
            1,
            new RecipeDefinition
            {
                NeededIngredients = new List<KeyValuePair<Ingredient, int>>
                {
                    new KeyValuePair<Ingredient, int>(Ingredient.SugarBowl, 3)
                },
                Booster = IngameBoosts.TwoExtraMoves
            }
        },
        {
            2,
            new RecipeDefinition
            {
                NeededIngredients = new List<KeyValuePair<Ingredient, int>>
                {
                    new KeyValuePair<Ingredient, int>(Ingredient.SugarBowl, 3),
                    new KeyValuePair<Ingredient, int>(Ingredient.Cherry, 2)
                },
                Booster = IngameBoosts.CherryBomb
            }
        },
        {
            3,
            new RecipeDefinition
            {
                NeededIngredients = new List<KeyValuePair<Ingredient, int>>
                {
                    new KeyValuePair<Ingredient, int>(Ingredient.SugarBowl, 3),
                    new KeyValuePair<Ingredient, int>(Ingredient.Cherry, 2),
                    new KeyValuePair<Ingredient, int>(Ingredient.ChocolateBar, 1)
                },
                Booster = IngameBoosts.ColorBomb
            }
        }
    };
};

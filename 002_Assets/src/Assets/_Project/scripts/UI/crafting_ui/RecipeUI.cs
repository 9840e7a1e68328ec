/*
 * Displays what a recipe needs and tracks progress toward it. RecipeRequirementUI shows one
 * ingredient's icon, its needed count and a checkmark. It keeps the checkmark in step with the
 * stock SecondaryMechanicManager reports each frame, and stops once the recipe is baking. RecipeUI
 * lays out up to three rows of up to three icons, one row per needed ingredient, and dims them
 * while the recipe state is None. It records CollectedIngredients to brighten icons and to answer
 * whether more of an ingredient is needed or everything is collected. Set must run before the
 * other RecipeUI calls, since they read the stored recipe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guarantees the GetComponent&lt;Image&gt; call in Set finds an image to swap.
/// </summary>
[RequireComponent(typeof(Image))]
class RecipeRequirementUI : MonoBehaviour
{
    public Sprite Chocolate;
    public Text text;
    public Sprite SugarBowl;
    public Sprite Cherry;
    public GameObject Checkmark;

    private int amount = 0;
    private int needed;
    private Ingredient ingredient;
    private Recipe recipe;

    public void Set(Recipe recipe, Ingredient ingredient, int needed)
    {
        this.recipe = recipe;
        this.needed = needed;
        this.ingredient = ingredient;

        // Seeds the cached amount that Update compares against to spot stock changes; Set only
        // ever turns the checkmark on, never off.
        this.amount = SecondaryMechanicManager.GetAmountOfIngredient(ingredient);

        if (amount >= needed || recipe.GetState() == RecipeState.Baking)
        {
            Checkmark.SetActive(true);
        }

        text.text = string.Empty + needed + "x";

        Image image = GetComponent<Image>();
        // Any ingredient outside these three cases leaves the current sprite unchanged.
        switch (ingredient)
        {
            case Ingredient.SugarBowl:
                image.sprite = SugarBowl;
                break;
            case Ingredient.Cherry:
                image.sprite = Cherry;
                break;
            case Ingredient.ChocolateBar:
                image.sprite = Chocolate;
                break;
        }
    }

    /// <summary>
    /// Before Set, recipe is null and the check passes. After that, the checkmark only changes when
    /// stock moves: falling below needed hides it, and reaching needed shows it.
    /// </summary>
    private void Update()
    {
        if (recipe != null && recipe.GetState() == RecipeState.Baking)
        {
            return;
        }

        if (SecondaryMechanicManager.GetAmountOfIngredient(ingredient) != this.amount)
        {
            this.amount = SecondaryMechanicManager.GetAmountOfIngredient(ingredient);
            if (this.amount < needed)
            {
                text.text = needed + "X";
                Checkmark.SetActive(false);
            }
            else if (!Checkmark.activeSelf)
            {
                Checkmark.SetActive(true);
            }
        }
    }
}

public class RecipeUI : MonoBehaviour
{
    private IngameBoosts recipeType;
    private Recipe recipe;
    private IProduct product;

    public List<Image> IngredientRow1;
    public List<Image> IngredientRow2;
    public List<Image> IngredientRow3;

    /// <summary>
    /// Holds one entry per collected unit, so two Cherry entries count as two cherries.
    /// </summary>
    public List<Ingredient> CollectedIngredients;

    public List<Sprite> Sprites;

    public void Set(Recipe recipe)
    {
        this.recipe = recipe;
        SetUpIngredients(recipe);
        CollectedIngredients.Clear();
    }

    /// <summary>
    /// Each NeededIngredients entry (Key ingredient, Value count) fills one row by position, and
    /// unused rows get count 0 so all their icons are hidden. A count outside 1 to 3 matches no
    /// case and leaves the rows as they were.
    /// </summary>
    private void SetUpIngredients(Recipe recipe)
    {
        int numberOfRows = recipe.NeededIngredients.Count;

        switch (numberOfRows)
        {
            case 1:
                SetIngredientRow(IngredientRow1, recipe.NeededIngredients[0].Key, recipe.NeededIngredients[0].Value);
                SetIngredientRow(IngredientRow2, default(Ingredient), 0);
                SetIngredientRow(IngredientRow3, default(Ingredient), 0);
                break;
            case 2:
                SetIngredientRow(IngredientRow1, recipe.NeededIngredients[0].Key, recipe.NeededIngredients[0].Value);
                SetIngredientRow(IngredientRow2, recipe.NeededIngredients[1].Key, recipe.NeededIngredients[1].Value);
                SetIngredientRow(IngredientRow3, default(Ingredient), 0);
                break;
            case 3:
                SetIngredientRow(IngredientRow1, recipe.NeededIngredients[0].Key, recipe.NeededIngredients[0].Value);
                SetIngredientRow(IngredientRow2, recipe.NeededIngredients[1].Key, recipe.NeededIngredients[1].Value);
                SetIngredientRow(IngredientRow3, recipe.NeededIngredients[2].Key, recipe.NeededIngredients[2].Value);
                break;
        }

        return;
    }

    private void SetIngredientRow(List<Image> row, Ingredient ingredient, int count)
    {
        // Each row needs at least three images; all are hidden first and tinted half-transparent
        // black when the state is None, otherwise opaque white.
        for (int i = 0; i < 3; i++)
        {
            row[i].gameObject.SetActive(false);

            if (recipe.GetState() == RecipeState.None)
            {
                row[i].color = new Color(0f, 0f, 0f, 0.5f);
            }
            else
            {
                row[i].color = new Color(255f, 255f, 255f, 1f);
            }
        }

        // Count must not exceed the row's images; e.g. Cherry with count 2 shows the first two
        // icons using sprite index 0.
        for (int i = 0; i < count; i++)
        {
            row[i].gameObject.SetActive(true);
            row[i].sprite = Sprites[GetSpriteIndex(ingredient)];
        }
    }

    /// <summary>
    /// The Sprites list must be ordered Cherry, ChocolateBar, SugarBowl to match these indices.
    /// </summary>
    private int GetSpriteIndex(Ingredient ingredient)
    {
        switch (ingredient)
        {
            case Ingredient.Cherry:
                return 0;
            case Ingredient.ChocolateBar:
                return 1;
            case Ingredient.SugarBowl:
                return 2;
            default:
                throw new Exception("Unkown ingredient");
        }
    }

    /// <summary>
    /// E.g. needing 2 cherries with 1 collected gives true, and with 2 collected gives false; an
    /// ingredient the recipe doesn't list gives false.
    /// </summary>
    public bool NeedsIngredient(Ingredient ingredient)
    {
        int collectedCount = CollectedIngredients.Count(i => i == ingredient);

        return recipe.NeededIngredients.Any(neededIngredient => ingredient == neededIngredient.Key && neededIngredient.Value > collectedCount);
    }

    public void UpdateIngredients()
    {
        int numberOfRows = recipe.NeededIngredients.Count;

        switch (numberOfRows)
        {
            case 1:
                UpdateIngredientRow(IngredientRow1, recipe.NeededIngredients[0].Key);
                break;
            case 2:
                UpdateIngredientRow(IngredientRow1, recipe.NeededIngredients[0].Key);
                UpdateIngredientRow(IngredientRow2, recipe.NeededIngredients[1].Key);
                break;
            case 3:
                UpdateIngredientRow(IngredientRow1, recipe.NeededIngredients[0].Key);
                UpdateIngredientRow(IngredientRow2, recipe.NeededIngredients[1].Key);
                UpdateIngredientRow(IngredientRow3, recipe.NeededIngredients[2].Key);
                break;
        }
    }

    /// <summary>
    /// Only brightens, never dims, lighting the first collectedCount icons from the left; e.g. 2
    /// collected lights icons 0 and 1.
    /// </summary>
    private void UpdateIngredientRow(List<Image> row, Ingredient ingredient)
    {
        int collectedCount = CollectedIngredients.Count(collectedIngredient => collectedIngredient == ingredient);

        for (int j = 0; j < collectedCount; j++)
        {
            row[j].color = new Color(255f, 255f, 255f, 1f);
        }
    }

    /// <summary>
    /// Each entry needs an exact count match, so collecting more than needed makes this false; a
    /// recipe with no entries returns true.
    /// </summary>
    public bool HasCollectedAllIngredients()
    {
        bool finished = true;

        foreach (var neededIngredient in recipe.NeededIngredients)
        {
            finished = finished && (CollectedIngredients.Count(ingredient => ingredient == neededIngredient.Key) == neededIngredient.Value);
        }

        return finished;
    }
}

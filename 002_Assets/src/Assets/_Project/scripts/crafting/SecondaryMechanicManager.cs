/*
 * A lazily created singleton that holds the two active recipes, plus static helpers over the
 * player's ingredient stock, which is stored as account boosts keyed by each ingredient's enum
 * value. Sync fetches the recipes and sets IsLoaded. Until that finishes, recipe1 and recipe2 are
 * null, so UpdateRecipes and RecipeHasEnoughIngridients need a loaded manager. RecipieCompleted,
 * called by Recipe after a finish or collect, swaps in the replacement recipes, fires the callback
 * and counts the bake.
 */
using Assets.Account;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;

public class SecondaryMechanicManager
{
    public delegate void RecipieCompletedDelegate(Recipe recipie);
    private const string prefix = "ingredient";
    private const string baseUrl = "Crafting/";
    /// <summary>
    /// Both are replaced with new objects on sync and on completion, so references held elsewhere
    /// go stale.
    /// </summary>
    public Recipe recipe1;
    public Recipe recipe2;
    private bool isLoaded = false;

    private static SecondaryMechanicManager instance = null;

    /// <summary>
    /// Invoked with the recipe that ended, after the replacements are already in place.
    /// </summary>
    public RecipieCompletedDelegate RecipieCompletedCallback { get; set; }

    public bool IsLoaded
    {
        get
        {
            return isLoaded;
        }
    }
    public bool ShowHelpPointerOne { get; set; }
    public bool ShowHelpPointerTwo { get; set; }
    public bool ShowHelpPointer { get; set; }

    /// <summary>
    /// Stock rises by number, but the IngredientsFound stat rises by one per call: number 3 adds 3
    /// to stock and 1 to the stat.
    /// </summary>
    public static void AddIngredient(Ingredient ingredient, int number = 1)
    {
        Assets.Account.Account.Instance.User.AddBoost((int)ingredient, null, number);
        UserPrefs.SetInt("IngredientsFound", UserPrefs.GetInt("IngredientsFound", 0) + 1);
        AchievementManager.UnlockIngredientsFoundAchivements(false);
    }

    public static SecondaryMechanicManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SecondaryMechanicManager();
            }

            return instance;
        }
    }

    public static int GetAmountOfIngredient(Ingredient ingredient)
    {
        return Assets.Account.Account.Instance.User.GetBoostCount((int)ingredient);
    }

    /// <summary>
    /// 0 while either recipe is unloaded; otherwise 0 to 2.
    /// </summary>
    public int FinishedRecipiesCount
    {
        get
        {
            if (recipe1 == null || recipe2 == null)
            {
                return 0;
            }

            int count = 0;
            if (recipe1.GetState() == RecipeState.Finished)
            {
                count++;
            }
            if (recipe2.GetState() == RecipeState.Finished)
            {
                count++;
            }
            return count;
        }
    }

    public void Sync()
    {
        if (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable && AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
        {
            Hashtable data = new Hashtable(2);
            data.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);

            HTTP.Request request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + "Crafting/GetRecipies/", data)
            {
                maximumRetryCount = 2
            };
            request.Send(this.GetRecipiesComplete, 15000);
        }
    }

    public void UpdateRecipes()
    {
        if (recipe1.GetState() == RecipeState.Finished)
        {
            recipe1.Collect();
        }
        if (recipe2.GetState() == RecipeState.Finished)
        {
            recipe2.Collect();
        }
    }

    /// <summary>
    /// With no response, the previous recipes and IsLoaded stay as they were.
    /// </summary>
    private void GetRecipiesComplete(HTTP.Request request)
    {
        if (request.response == null)
        {
            return;
        }

        JObject myJObject = JObject.Parse(request.response.Text);
        JArray myJArray = (JArray)myJObject["Recipies"];

        recipe1 = new Recipe((JObject)myJArray[0]);
        recipe2 = new Recipe((JObject)myJArray[1]);

        isLoaded = true;
    }

    public List<Recipe> GetActiveRecipes()
    {
        return new List<Recipe> { recipe1, recipe2 };
    }

    /// <summary>
    /// newRecipies must hold at least two entries.
    /// </summary>
    public void RecipieCompleted(Recipe recipie, List<Recipe> newRecipies)
    {
        recipe1 = newRecipies[0];
        recipe2 = newRecipies[1];

        if (RecipieCompletedCallback != null)
        {
            RecipieCompletedCallback.Invoke(recipie);
        }

        // The bake counter is stored before the achievement check reads it.
        UserPrefs.SetInt("BoostersBaked", UserPrefs.GetInt("BoostersBaked", 0) + 1);
        AchievementManager.UnlockBoostersBakedAchivements(false);
    }

    /// <summary>
    /// The pointer flags are cleared first, and the result is false during the tutorial or when
    /// offline or logged out. A recipe counts as ready when it is not baking and the stock covers
    /// its needs. Pointer one is set when recipe1 is ready and recipe2 is not baking. Pointer two
    /// is set only when recipe2 is ready, recipe1 is not ready and recipe1 is not baking. If
    /// recipe1 is ready and recipe2 is baking, the result is true but no pointer flag is set.
    /// </summary>
    public bool RecipeHasEnoughIngridients()
    {
        Instance.ShowHelpPointerOne = Instance.ShowHelpPointerTwo = false;

        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            return false;
        }

        if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
        {
            return false;
        }

        bool recipe1HasEnough, recipe2HasEnough;
        recipe1HasEnough = recipe1.GetState() != RecipeState.Baking && recipe1.HasEnoughIngredients();
        recipe2HasEnough = recipe2.GetState() != RecipeState.Baking && recipe2.HasEnoughIngredients();

        if (recipe1HasEnough && recipe2.GetState() != RecipeState.Baking)
        {
            Instance.ShowHelpPointerOne = instance.ShowHelpPointer = true;
        }

        if (recipe2HasEnough && !recipe1HasEnough && recipe1.GetState() != RecipeState.Baking)
        {
            Instance.ShowHelpPointerTwo = instance.ShowHelpPointer = true;
        }

        return (recipe1HasEnough || recipe2HasEnough);
    }
}

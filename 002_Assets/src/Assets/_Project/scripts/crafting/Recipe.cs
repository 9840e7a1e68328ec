/*
 * A Recipe is one crafting slot. Its type selects the needed ingredients and reward booster from
 * Recipes.RecipeDefinitions. Its baking state comes from a server-supplied seconds-remaining
 * value, which is turned into a local finish time. Create, Complete and Collect each post the auth
 * token and recipe id to the crafting service. Create and Complete report failures to the
 * IngredientBowlUI they are given, and a successful finish or collect passes the two replacement
 * recipes in the reply to SecondaryMechanicManager.RecipieCompleted. CreateOffline starts the
 * timer and consumes ingredients locally without a request.
 */
using Assets.Account;
using Newtonsoft.Json.Linq;
using SampleClassLibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Recipe
{
    /// <summary>
    /// Each pair is an ingredient and a count. The constructors assign the definition's own list,
    /// so all recipes of one type share that list object.
    /// </summary>
    public List<KeyValuePair<Ingredient, int>> NeededIngredients = new List<KeyValuePair<Ingredient, int>>();

    private const string prefix = "recipe";
    private const string baseUrl = "Crafting/";

    public string Name;
    public TimeSpan BakingTime;
    public IngameBoosts Booster;

    public long Id;
    public int Type;

    /// <summary>
    /// Null means not started, and a negative value means finished.
    /// </summary>
    private int? timeLeftUntilFinished = null;
    /// <summary>
    /// Local clock time when baking ends, computed when the remaining seconds are read.
    /// </summary>
    private DateTime? finishTime = null;

    private IngredientBowlUI parentUI;
    private bool isCollected = false;

    public Recipe(JObject json)
    {
        // Key spellings must match the server's JSON exactly.
        Id = (long)json["RecipieId"];
        Type = (int)json["RecipieType"];

        timeLeftUntilFinished = (int?)json["TimeLeftUntilFinished"];
        if (timeLeftUntilFinished.HasValue)
        {
            finishTime = DateTime.Now.AddSeconds((double)timeLeftUntilFinished.Value);
        }

        // The dictionary lookup throws KeyNotFoundException for a type that is not defined.
        NeededIngredients = Recipes.RecipeDefinitions[Type].NeededIngredients;
        Booster = Recipes.RecipeDefinitions[Type].Booster;
    }

    /// <summary>
    /// Leaves Id at 0 and the timer null, so the state is None.
    /// </summary>
    public Recipe(int type)
    {
        Type = type;
        NeededIngredients = Recipes.RecipeDefinitions[Type].NeededIngredients;
        Booster = Recipes.RecipeDefinitions[Type].Booster;
    }

    public RecipeState GetState()
    {
        // Example: a reply of 60 seconds gives Baking for the next 60 seconds of local clock and
        // Finished after that; 0 puts finishTime at now, so it is Finished at once.
        if (!timeLeftUntilFinished.HasValue || timeLeftUntilFinished == null)
        {
            return RecipeState.None;
        }
        else if (timeLeftUntilFinished != null && (timeLeftUntilFinished.Value < 0 || (finishTime.HasValue && DateTime.Now >= finishTime.Value)))
        {
            return RecipeState.Finished;
        }
        else
        {
            return RecipeState.Baking;
        }
    }

    public bool HasEnoughIngredients()
    {
        bool hasEnough = true;
        foreach (KeyValuePair<Ingredient, int> keyValuePair in NeededIngredients)
        {
            // True only if the stock covers every entry; an empty list gives true.
            hasEnough = hasEnough && !(SecondaryMechanicManager.GetAmountOfIngredient(keyValuePair.Key) < keyValuePair.Value);
        }

        return hasEnough;
    }

    public void Create(IngredientBowlUI rui)
    {
        parentUI = rui;

        // Without a network connection or a login, the failure is reported at once and no request
        // is sent.
        if (Application.internetReachability != NetworkReachability.NotReachable && AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
        {
            Hashtable data = new Hashtable(2);
            data.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
            data.Add("RecipieId", Id);

            HTTP.Request request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + "Crafting/CraftRecipie/", data)
            {
                maximumRetryCount = 2
            };
            request.Send(this.OnRecipeStarted, 15000);
        }
        else
        {
            parentUI.CreateFailed();
        }
    }

    /// <summary>
    /// Consumes one boost per unit, using the ingredient's enum value as the boost id; type 2 makes
    /// three sugar bowl and two cherry consumptions.
    /// </summary>
    public void CreateOffline(int bakingTime)
    {
        timeLeftUntilFinished = bakingTime;
        finishTime = DateTime.Now.AddSeconds((double)timeLeftUntilFinished.Value);
        foreach (KeyValuePair<Ingredient, int> keyValuePair in NeededIngredients)
        {
            Ingredient key = keyValuePair.Key;
            int value = keyValuePair.Value;
            for (int i = 0; i < value; i++)
            {
                Assets.Account.Account.Instance.User.ConsumeBoost((int)key);
            }
        }
    }

    private void OnRecipeStarted(HTTP.Request request)
    {
        // No response at all counts as a failed start.
        if (request.response == null)
        {
            parentUI.CreateFailed();
            return;
        }

        JObject myJObject = JObject.Parse(request.response.Text);
        timeLeftUntilFinished = (int?)myJObject["TimeLeftUntilFinished"];

        // A reply without TimeLeftUntilFinished leaves the recipe unstarted and falls through to
        // CreateFailed.
        if (timeLeftUntilFinished.HasValue)
        {
            finishTime = DateTime.Now.AddSeconds((double)timeLeftUntilFinished.Value);

            // The custom id "recipie" plus Id lets recipieCollected clear this notification later.
            LocalPushWrapper.ScheduleNotice(NoticeType.NOTICE_BAKERY, finishTime.Value, LocalizationManager.GetString("notification_baking_complete"), "recipie" + Id);

            parentUI.ShowProgress();
            // Refreshing picks up the server's ingredient counts after the ingredients were spent.
            Assets.Account.Account.Instance.User.RefreshBoosters(null);
        }
        else
        {
            parentUI.CreateFailed();
        }
    }

    /// <summary>
    /// Zero unless the recipe is Baking and the finish time is still ahead.
    /// </summary>
    public TimeSpan TimeLeft()
    {
        RecipeState recipeState = GetState();
        if (recipeState != RecipeState.Baking)
        {
            return new TimeSpan(0, 0, 0);
        }
        if (!finishTime.HasValue)
        {
            return new TimeSpan(0, 0, 0);
        }
        if (finishTime != null && DateTime.Now < finishTime.Value)
        {
            return finishTime.Value - DateTime.Now;
        }

        return new TimeSpan(0, 0, 0);
    }

    /// <summary>
    /// The reply must carry Coins and a Recipies array; failures go to CompleteFailed.
    /// </summary>
    public void Complete(IngredientBowlUI parent)
    {
        parentUI = parent;

        if (Application.internetReachability != NetworkReachability.NotReachable && AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
        {
            Hashtable data = new Hashtable(2);
            data.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
            data.Add("RecipieId", Id);

            HTTP.Request request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + "Crafting/FinishRecipieV2/", data)
            {
                maximumRetryCount = 2
            };
            request.Send(this.OnFinishRecipieComplete, 15000);
        }
        else
        {
            parentUI.CompleteFailed();
        }
    }

    private void OnFinishRecipieComplete(HTTP.Request request)
    {
        if (request.response == null)
        {
            parentUI.CompleteFailed();
            return;
        }
        if (request.response.status != 200)
        {
            parentUI.CompleteFailed();
            return;
        }
        JSONObject jsonobject = new JSONObject(request.response.Text);

        // update coins from response
        AdventureFrameworkGrandWizard.Instance.user.Coins = (int)jsonobject["Coins"].n;
        // The coins are also stored in UserPrefs so they persist locally.
        UserPrefs.SetInt("Coins", AdventureFrameworkGrandWizard.Instance.user.Coins);

        recipieCollected(request.response.Text);
    }

    /// <summary>
    /// isCollected stops duplicate requests. It is set before sending, reset on a failed reply so a
    /// later call can retry, and left true after success.
    /// </summary>
    public void Collect()
    {
        if (isCollected)
        {
            return;
        }

        // Offline or logged out, nothing happens and the flag stays false.
        if (Application.internetReachability != NetworkReachability.NotReachable && AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
        {
            isCollected = true;
            Hashtable data = new Hashtable(2);
            data.Add("Token", AdventureFrameworkGrandWizard.Instance.AuthToken);
            data.Add("RecipieId", Id);

            HTTP.Request request = new HTTP.Request("POST", AdventureFrameworkGrandWizard.Endpoint + "Crafting/CollectRecipie/", data)
            {
                maximumRetryCount = 2
            };
            request.Send(this.OnCollectRecipieComplete, 15000);
        }
    }

    private void OnCollectRecipieComplete(HTTP.Request request)
    {
        if (request.response == null)
        {
            isCollected = false;
            return;
        }
        if (request.response.status != 200)
        {
            isCollected = false;
            return;
        }
        recipieCollected(request.response.Text);
    }

    private void recipieCollected(string response)
    {
        LocalPushWrapper.ClearWithCustomId("recipie" + Id);

        JObject recipiesJsonObject = JObject.Parse(response);
        JArray recipiesJsonArray = (JArray)recipiesJsonObject["Recipies"];
        List<Recipe> newRecipes = new List<Recipe>();

        // The reply must hold at least two recipes; the first two become the manager's recipe1 and
        // recipe2, in that order.
        newRecipes.Add(new Recipe((JObject)recipiesJsonArray[0]));
        newRecipes.Add(new Recipe((JObject)recipiesJsonArray[1]));

        SecondaryMechanicManager.Instance.RecipieCompleted(this, newRecipes);
        Assets.Account.Account.Instance.User.RefreshBoosters(null);
    }
}

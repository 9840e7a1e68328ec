/*
 * Runs the recipe popup for the ingredients mechanic. Start first checks authentication, network
 * and Facebook, and closes with a connection message if any of them is missing. Otherwise it sets
 * the help pointers, runs tutorial setup, subscribes to recipe completion, fills both bowls and
 * hides the world map UI. Completed recipes open a completion popup one at a time, with at most
 * one waiting, and the recipes reload when the last popup closes. During the tutorial, fixed
 * recipes and ingredients are used and Close is refused; otherwise closing shows the world map UI
 * again after a delay, through a coroutine run on WorldMediator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Assets.Account;

// GUI for secondary ingredients mechanic.
// Has two bowls on the screen which the player can click to add ingredients to.
public class SecondaryMechanicUI : UIBasePopupMenu
{
    public GameObject IngredientItem;
    public GameObject RecipeItem;
    public Transform IngredientContainer;

    public GameObject PreGameBoosterItem;
    public Transform BoosterContainer;

    public Animator MarshallAnimator;

    public GameObject TutorialOverlay;
    public UITutorialDialog TutorialDialog;
    public GameObject TutorialPointer;

    private Recipe recipe1;
    private Recipe recipe2;

    public IngredientBowlUI Bowl1;
    public IngredientBowlUI Bowl2;

    public RecipeUI recipeUI1;
    public RecipeUI recipeUI2;


    public GameObject HelpPointerOne;
    public GameObject HelpPointerTwo;

    public GameObject HelpPointerChocolateOne;
    public GameObject HelpPointerChocolateTwo;

    public GameObject HelpPointerCherryOne;
    public GameObject HelpPointerCherryTwo;

    public GameObject TutorialHelpPointer;

    public bool ShowHelpPointerSugar { get; set; }
    public bool ShowHelpPointerChocolate { get; set; }
    public bool ShowHelpPointerCherry { get; set; }


    private void Start()
    {


        if (NoConnection())
        {
            return;
        }

        Canvas canvas = GetComponent<Canvas>();
        canvas.worldCamera = WorldMapUI.Instance.UICamera;

        // Both sugar pointers start hidden; ShowHelpPointers then turns on at most one of them.
        HelpPointerOne.SetActive(false);
        HelpPointerTwo.SetActive(false);

        ShowHelpPointers();



        // Tutorial start: hide the pointers, advance the tutorial, record that it has been shown,
        // and top up the ingredients it needs.
        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            if (HelpPointerOne.activeSelf)
                HelpPointerOne.SetActive(false);
            if (HelpPointerTwo.activeSelf)
                HelpPointerTwo.SetActive(false);

            TutorialManager.Instance.SecondaryMechanicTutorialNext();
            UserPrefs.SetInt("SecondaryMechanicTutorialHasShown", 1);

            giveTutorialIngredients();
        }

        // Removed again in OnDestroy, so the manager does not call into a destroyed popup.
        SecondaryMechanicManager.Instance.RecipieCompletedCallback += OpenCompletePopupIfComplete;

        LoadRecepies();

        gameObject.SetActive(true);

        WorldMapUI.Instance.HideUI();
    }

    void HideTutorial()
    {
        // Tutorial UI is hidden only if the tutorial is playing, but the playing flag is cleared
        // and HideUntilNextSession is set in every case.
        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            if (TutorialManager.Instance.CurrentState is SecondaryMechanicTutorial)
            {
                (TutorialManager.Instance.CurrentState as SecondaryMechanicTutorial).Hide();
            }


            TutorialDialog.Hide();
        }

        TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying = false;
        SecondaryMechanicTutorial.HideUntilNextSession = true;
    }

    private bool NoConnection()
    {
        // A missing authentication, network or Facebook connection closes the popup; a missing
        // Facebook connection takes priority when choosing the message.
        if (!AdventureFrameworkGrandWizard.Instance.IsAuthenticated || Application.internetReachability == NetworkReachability.NotReachable || !Account.Instance.Facebook.IsConnected)
        { 
            GameObject infoObj = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connectInfo = infoObj.GetComponent<ConnectionInfo>();

            if (!Account.Instance.Facebook.IsConnected)
            {
                connectInfo.Show(ConnectionType.NeedFacebook, false, string.Empty);
            }
            else
            {
                connectInfo.Show(ConnectionType.NotConnected, false, string.Empty);
            
            }

            // base.Close bypasses the override, which would refuse to close while the tutorial
            // plays; HideTutorial then ends the tutorial.
            base.Close();
            HideTutorial();
            return true;
        }

        return false;
    }

    public void ShowHelpPointers()
    {

        if (SecondaryMechanicManager.Instance.ShowHelpPointerOne)
        {
            ShowHelpPointerSugar = true;
            HelpPointerOne.SetActive(true);
        }

        // Pointer two is shown only when pointer one is not; either one sets ShowHelpPointerSugar,
        // which Update relies on to keep them visible.
        if (SecondaryMechanicManager.Instance.ShowHelpPointerTwo && !SecondaryMechanicManager.Instance.ShowHelpPointerOne)
        {
            ShowHelpPointerSugar = true;
            HelpPointerTwo.SetActive(true);
        }

    }

    private void LoadRecepies()
    {
        // The tutorial uses two fixed recipes; otherwise the manager's list must hold at least two
        // active recipes.
        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            recipe1 = new Recipe(3);
            recipe2 = new Recipe(1);
        }
        else
        {
            List<Recipe> recipes = SecondaryMechanicManager.Instance.GetActiveRecipes();

            recipe1 = recipes[0];
            recipe2 = recipes[1];
        }


        Bowl1.Set(recipe1);
        Bowl2.Set(recipe2);

        recipeUI1.Set(recipe1);
        recipeUI2.Set(recipe2);


        // In the tutorial only the first bowl is shown, and its recipe display is pre-filled with
        // two cherries and a chocolate bar before refreshing.
        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            Bowl2.gameObject.SetActive(false);
            recipeUI2.gameObject.SetActive(false);

            recipeUI1.CollectedIngredients.Add(Ingredient.Cherry);
            recipeUI1.CollectedIngredients.Add(Ingredient.Cherry);
            recipeUI1.CollectedIngredients.Add(Ingredient.ChocolateBar);
            recipeUI1.UpdateIngredients();
        }

    }

    public void AddGemsForTutorialEffect()
    {
        StartCoroutine(DoAddGemsForTutorialEffect());
    }

    IEnumerator DoAddGemsForTutorialEffect()
    {
        // The position is taken before the 0.15-second wait, so the effect appears where the
        // animator was at call time.
        Vector3 pos = MarshallAnimator.transform.position;
        yield return new WaitForSeconds(0.15f);

        Instantiate(Resources.Load("effects/GemHit_large"), pos, Quaternion.identity);
    }

    private void OpenCompletePopupIfComplete(Recipe recipe)
    {
        // A completed recipe ends any action in progress, which lets Close work again.
        ActionInProgress = false;

        // Only one recipe can wait: a second completion while one is queued replaces it.
        if (popupIsOpen)
        {
            queuedRecipe = recipe;
            return;
        }
        popupIsOpen = true;

        GameObject popupObj = OpenPopup("popups/RecipeCompleteCanvas", OnCompletePopupClosed);
        RecipeCompleteUI popupUI = popupObj.GetComponent<RecipeCompleteUI>();
        popupUI.Set(recipe);
    }

    private void OnCompletePopupClosed()
    {
        if (queuedRecipe != null)
        {
            // Reopening with the same callback chains the popups until the queue slot is empty.
            GameObject popupObj = OpenPopup("popups/RecipeCompleteCanvas", OnCompletePopupClosed);
            RecipeCompleteUI popupUI = popupObj.GetComponent<RecipeCompleteUI>();
            popupUI.Set(queuedRecipe);
            queuedRecipe = null;
            return;
        }

        // Recipes are reloaded after the last popup closes, so the bowls show the manager's
        // current active recipes.
        popupIsOpen = false;
        LoadRecepies();
    }

    // Check for recipe completion every frame because the ingredient GUI buttons may change the bool that says if we're ready and it's hard to get notified...

    private void Update()
    {
        
        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            return;
        }

        SecondaryMechanicManager.Instance.UpdateRecipes();

        // Each pointer pair is hidden once its flag is false; the activeSelf checks keep SetActive
        // from being called every frame.
        if (!ShowHelpPointerSugar)
        {
            if (HelpPointerOne.activeSelf || HelpPointerTwo.activeSelf)
            {
                HelpPointerOne.SetActive(false);
                HelpPointerTwo.SetActive(false);
            }
        }

        if (!ShowHelpPointerCherry)
        {
            if (HelpPointerCherryOne.activeSelf || HelpPointerCherryTwo.activeSelf)
            {
                HelpPointerCherryOne.SetActive(false);
                HelpPointerCherryTwo.SetActive(false);
            }
        }

        if (!ShowHelpPointerChocolate)
        {
            if (HelpPointerChocolateOne.activeSelf || HelpPointerChocolateTwo.activeSelf)
            {
                HelpPointerChocolateOne.SetActive(false);
                HelpPointerChocolateTwo.SetActive(false);
            }
        }
    }


    private void giveTutorialIngredients()
    {
        // Tops up to at least 3 sugar bowls, 2 cherries and 1 chocolate bar; holding 1 sugar bowl
        // adds 2, and holding 5 adds none.
        int amountMissing = 3 - SecondaryMechanicManager.GetAmountOfIngredient(Ingredient.SugarBowl);
        if (amountMissing > 0)
        {
            SecondaryMechanicManager.AddIngredient(Ingredient.SugarBowl, amountMissing);
        }

        amountMissing = 2 - SecondaryMechanicManager.GetAmountOfIngredient(Ingredient.Cherry);
        if (amountMissing > 0)
        {
            SecondaryMechanicManager.AddIngredient(Ingredient.Cherry, amountMissing);
        }

        amountMissing = 1 - SecondaryMechanicManager.GetAmountOfIngredient(Ingredient.ChocolateBar);
        if (amountMissing > 0)
        {
            SecondaryMechanicManager.AddIngredient(Ingredient.ChocolateBar, amountMissing);
        }
    }



    private void OnDestroy()
    {
        SecondaryMechanicManager.Instance.RecipieCompletedCallback -= OpenCompletePopupIfComplete;
    }

    /// <summary>
    /// Closes after 0.2 seconds through base.Close, skipping the tutorial and ActionInProgress
    /// checks in the override.
    /// </summary>
    public IEnumerator ForceCloseWithDelay()
    {
        yield return new WaitForSeconds(0.2f);

        base.Close();

        WorldMediator.Instance.StartCoroutine(ShowWorldMapUI());

    }

    public override void Close()
    {

        // Refused while the tutorial plays or while an action is in progress.
        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            return;
        }
        if (ActionInProgress)
        {
            return;
        }

        base.Close();

        // Run on WorldMediator so the delayed world map restore continues after this popup has
        // closed.
        WorldMediator.Instance.StartCoroutine(ShowWorldMapUI());

    }

    private IEnumerator ShowWorldMapUI()
    {
        yield return new WaitForSeconds(0.6f);

        WorldMapUI.Instance.ShowUI();



        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            TutorialManager.Instance.SecondaryMechanicTutorialNext();
        }

        // Refreshes the notification icon of the secondary mechanic panel, if an object with that
        // name exists.
        GameObject secondGameObj = GameObject.Find("SecondaryMechanicsPanel");
        if (secondGameObj != null)
        {
            SecondaryMechanicPanel script = secondGameObj.GetComponent<SecondaryMechanicPanel>();
            script.ShouldShowNotificationIcon();
        }
    }


        

    public void AskFriends(Ingredient ingredient)
    {
        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            giveTutorialIngredients();
            return;
        }

        // Facebook is neither connected nor enabled, so the player is asked to connect and the
        // method stops.
        if (!Account.Instance.Facebook.IsConnected && !Account.Instance.Facebook.IsEnabled)
        {
            GameObject infoObj = OpenPopup("popups/ConnectionInfoCanvas", null);
            ConnectionInfo connectInfo = infoObj.GetComponent<ConnectionInfo>();
            connectInfo.Show(ConnectionType.NeedFacebook, false, string.Empty);
            return;
        }

        // Starts a login, at most one at a time, when online and Facebook is enabled but not
        // connected.
        if (Application.internetReachability != NetworkReachability.NotReachable && Account.Instance.Facebook.IsEnabled && !Account.Instance.Facebook.IsConnected && !loggingIn)
        {
            loggingIn = true;
            FacebookWrapper.Init();
            StartCoroutine(RunFacebookLoginSuccess());
        }

        // On the call that starts a login, Facebook is not connected yet, so this shows the
        // connection message; the ask popup opens on a later call once connected.
        if (Application.internetReachability == NetworkReachability.NotReachable || !AdventureFrameworkGrandWizard.Instance.IsAuthenticated || !Account.Instance.Facebook.IsConnected)
        {
            GameObject infoObj = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connectInfo = infoObj.GetComponent<ConnectionInfo>();
            connectInfo.Show(ConnectionType.NotConnected, false, string.Empty);
            return;
        }

        GameObject popupObj = OpenPopup("popups/AskFriendsForIngredientCanvas", null);
        AskFriendsForIngredientUI popupUI = popupObj.GetComponent<AskFriendsForIngredientUI>();
        popupUI.SetIngredient(ingredient);
    }

    private IEnumerator RunFacebookLoginSuccess()
    {
        float timeout = 5;
        // Waits up to about 5 seconds of frame time for the login, then forces init complete
        // whether or not it succeeded and allows another attempt.
        while (!FB.IsLoggedIn && timeout > 0)
        {
            timeout -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }


        FacebookWrapper.ForceInitComplete();
        loggingIn = false;
    }


    bool CheckIfRecipeNeeds(Recipe recipe)
    {
        // Stops at the first needed ingredient held in too small an amount, asks friends for it
        // and returns true; false means every ingredient is covered.
        for (int index = 0; index < recipe.NeededIngredients.Count; index++)
        {
            if (SecondaryMechanicManager.GetAmountOfIngredient(recipe.NeededIngredients[index].Key) < recipe.NeededIngredients[index].Value)
            {
                AskFriends(recipe.NeededIngredients[index].Key);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// popupIsOpen and queuedRecipe together form the one-slot queue for completion popups.
    /// </summary>
    bool popupIsOpen = false;
    Recipe queuedRecipe = null;
    public Ingredient ActiveIngredient;
    /// <summary>
    /// While this is true, Close is refused; a recipe completion clears it.
    /// </summary>
    public bool ActionInProgress = false;

    /// <summary>
    /// Prevents a second Facebook login from starting before RunFacebookLoginSuccess finishes.
    /// </summary>
    bool loggingIn = false;






}

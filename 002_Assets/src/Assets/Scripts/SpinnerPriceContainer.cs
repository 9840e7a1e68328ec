/*
 * Represents one prize slot of a spinner: Init picks the slot's icon, GetWinning draws a prize
 * type, and Win grants the item and writes the message on the won panel. IsX2, set through SetX2,
 * changes only the icon overlay and switches the text to plural forms with a times-two prefix.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinnerPriceContainer : MonoBehaviour
{

  public PriceType Price;

  public GameObject X2Object;
  [HideInInspector]
  public bool IsX2 = false;

  public enum PriceType
  {
    RandomBooster = 0,
    NonRandomIngredient = 1,
    RandomIngredient = 2
  }

  public Image WonPanelImage;
  public Text WonPanelText;

  public Sprite SugarBowl;
  public Sprite Chocolate;
  public Sprite Cherry;
  public Sprite RandomBoosterSprite;
  public Sprite NonRandomIngredientSprite;
  public Sprite RandomIngredientSprite;

  public Image Image;

  /// <summary>
  /// The pool for random-ingredient prizes; each of the three is equally likely.
  /// </summary>
  Ingredient[] randomIngredients = new Ingredient[] { Ingredient.Cherry, Ingredient.ChocolateBar, Ingredient.SugarBowl };

  /// <summary>
  /// Booster is the default sprite, so RandomBooster and any unlisted type use RandomBoosterSprite.
  /// It also hides the x2 overlay.
  /// </summary>
  public void Init(PriceType price)
  {
    Price = price;
    Sprite priceSprite = RandomBoosterSprite;
    switch (Price)
    {
      case PriceType.NonRandomIngredient:
        priceSprite = NonRandomIngredientSprite;
        break;
      case PriceType.RandomIngredient:
        priceSprite = RandomIngredientSprite;
        break;
    }
    Image.sprite = priceSprite;

    X2Object.SetActive(false);
  }

  public void SetX2()
  {
    X2Object.SetActive(true);
    IsX2 = true;
  }

  /// <summary>
  /// Random.Range with ints excludes 100, so 0-19 gives a random booster (20%), 20-49 the fixed
  /// ingredient (30%) and 50-99 a random ingredient (50%).
  /// </summary>
  public static PriceType GetWinning()
  {
    int random = Random.Range(0, 100);
    if (random < 20)
    {
      return PriceType.RandomBooster;
    }
    else if (random < 50)
    {
      return PriceType.NonRandomIngredient;
    }
    else
    {
      return PriceType.RandomIngredient;
    }
  }

  /// <summary>
  /// Grants the prize matching Price, which Init set; types outside the three cases grant nothing.
  /// </summary>
  public void Win()
  {
    Debug.Log(Price);
    switch (Price)
    {
      case PriceType.RandomBooster:
        UnlockRandomBooster();
        break;
      case PriceType.RandomIngredient:
        UnlockIngredient(true);
        break;
      case PriceType.NonRandomIngredient:
        UnlockIngredient(false);
        break;
    }

  }

  /// <summary>
  /// The non-random prize is a sugar bowl; the random one draws from randomIngredients.
  /// </summary>
  void UnlockIngredient(bool random)
  {
    Ingredient ingredient = Ingredient.SugarBowl;
    if (random)
    {
      ingredient = randomIngredients[Random.Range(0, randomIngredients.Length)];
    }
    // Adds a count of 1; IsX2 affects only which strings are chosen below.
    SecondaryMechanicManager.AddIngredient(ingredient, 1);

    // The message is the won prefix, then times_two and the plural name when doubled (or the
    // singular name), followed by an explanation string.
    string wonText = LocalizationManager.GetString("you_won");
    if (IsX2)
    {
      wonText = LocalizationManager.GetString("you_won_plural");
    }

    switch (ingredient)
    {
      case Ingredient.Cherry:
        if (IsX2)
        {
          wonText = wonText + LocalizationManager.GetString("times_two") + LocalizationManager.GetString("ingredient_cherry_name_plural");
        }
        else
        {
          wonText += LocalizationManager.GetString("ingredient_cherry_name");
        }

        WonPanelImage.sprite = Cherry;

        break;
      case Ingredient.ChocolateBar:
        if (IsX2)
        {
          wonText = wonText + LocalizationManager.GetString("times_two") + LocalizationManager.GetString("ingredient_chocolate_name_plural");
        }
        else
        {
          wonText += LocalizationManager.GetString("ingredient_chocolate_name");
        }

        WonPanelImage.sprite = Chocolate;
        break;
      case Ingredient.SugarBowl:
        if (IsX2)
        {
          wonText = wonText + LocalizationManager.GetString("times_two") + LocalizationManager.GetString("ingredient_sugarbowl_name_plural");
        }
        else
        {
          wonText += LocalizationManager.GetString("ingredient_sugarbowl_name");
        }

        WonPanelImage.sprite = SugarBowl;
        break;
    }

    WonPanelText.text = wonText + LocalizationManager.GetString("dailybonus_bakery_explanation");
  }


  /// <summary>
  /// Draws 0-29 for Tap (30%), 30-59 for Cross (30%) and 60-99 for Swap (40%).
  /// </summary>
  void UnlockRandomBooster()
  {
    int rand = Random.Range(0, 100);
    if (rand < 30)
      UnlockBooster(IngameBoosts.Tap);
    else if (rand < 60)
      UnlockBooster(IngameBoosts.Cross);
    else
      UnlockBooster(IngameBoosts.Swap);
  }

  void UnlockBooster(IngameBoosts booster)
  {
    // Adds one boost under the booster's id.
    Assets.Account.Account.Instance.User.AddBoost(booster.Id(), null, 1);

    string wonText = LocalizationManager.GetString("you_won");
    if (IsX2)
    {
      wonText = LocalizationManager.GetString("you_won_plural");
    }


    // Sets both the panel image and text; each branch builds the text the same way as
    // UnlockIngredient does.
    switch (booster)
    {
      case IngameBoosts.Tap:
        WonPanelImage.sprite = GameLibrary.Instance.Sprites["tap"];
        if (IsX2)
        {
          wonText = wonText + LocalizationManager.GetString("times_two") + LocalizationManager.GetString("booster_tap_name_plural");
        }
        else
        {
          wonText += LocalizationManager.GetString("booster_tap_name");
        }
        WonPanelText.text = wonText + LocalizationManager.GetString("dailybonus_boostingame_explanation");
        break;
      case IngameBoosts.Cross:
        WonPanelImage.sprite = GameLibrary.Instance.Sprites["cross"];
        if (IsX2)
        {
          wonText = wonText + LocalizationManager.GetString("times_two") + LocalizationManager.GetString("booster_cross_name_plural");
        }
        else
        {
          wonText += LocalizationManager.GetString("booster_cross_name");
        }
        WonPanelText.text = wonText + LocalizationManager.GetString("dailybonus_boostingame_explanation");
        break;
      case IngameBoosts.Swap:
        WonPanelImage.sprite = GameLibrary.Instance.Sprites["swap"];
        if (IsX2)
        {
          wonText = wonText + LocalizationManager.GetString("times_two") + LocalizationManager.GetString("booster_swap_name_plural");
        }
        else
        {
          wonText += LocalizationManager.GetString("booster_swap_name");
        }
        WonPanelText.text = wonText + LocalizationManager.GetString("dailybonus_boostingame_explanation");
        break;
      // Other boosters leave the panel image and text unchanged.
      default:
        break;
    }
  }

}

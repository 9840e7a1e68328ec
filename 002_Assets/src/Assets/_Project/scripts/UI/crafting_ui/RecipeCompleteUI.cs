/*
 * Shows a popup once a recipe's booster is finished. Set fills in the booster's unlocked image and
 * a localized description, plays a sound and records the time shown. Close stops any running
 * secondary-mechanic tutorial canvas after a delay and clears the booster manager's wait flag
 * before the base close.
 */
using SampleClassLibrary;
using TheBakery;
using UnityEngine;
using UnityEngine.UI;

public class RecipeCompleteUI : UIBasePopupMenu
{
    public Image Image;

    public Text Description;

    private float timeShown = 0f;

    public void Set(Recipe recipe)
    {
        Image.sprite = GameLibrary.Instance.Sprites[recipe.Booster.ImagePathUnlocked()];
        Description.text = LocalizationManager.GetFormattedString("recipe_complete_description", new object[] { recipe.Booster.Name() });
        CBAudioManager.Instance.PlaySound("sm_booster-done", 0f, 0.5f);
        timeShown = Time.time;
    }

    public override void Close()
    {

        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            // Looks the canvas up by its spawned clone name, so it relies on that instance keeping
            // Unity's "(Clone)" suffix.
            SecondaryMechanicUI secondaryMechanicUI = GameObject.Find("SecondaryMechanicCanvas(Clone)").GetComponent<SecondaryMechanicUI>();
            StartCoroutine(secondaryMechanicUI.ForceCloseWithDelay());
        }
        CBBoostManager.Instance.WaitWithUpdateOfBooster = false;
        base.Close();
    }
}

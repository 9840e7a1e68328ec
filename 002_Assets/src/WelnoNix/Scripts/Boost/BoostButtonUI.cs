/*
 * Drives one boost button. SetBoost picks the boost, shows or hides its count, enables the button
 * and finds the parent object that implements IBoostButtonContainer. A click first deactivates the
 * PreLevelBoostContainer of every other boost button, then passes the click to the container. If
 * the container returns false and the player has fewer than one of the boost, an info popup is
 * loaded from Resources. Activate and Deactivate toggle isActive, which UpdateAmount subtracts
 * from the shown count, and OnPrelevelLoaded swaps in a tutorial animator whose predecessor
 * SwitchController puts back.
 */
using System.Linq;
using Assets.Account;
using UnityEngine;
using UnityEngine.UI;

public class BoostButtonUI : MonoBehaviour
{
    //Image is not public, so its not possible to change the icon in the prefab from outside, so use this workaround
    //similar to texts
    public BoostIcon BoosterIcon;

    public Text Amount;

    public BoostInfoUI BoostInfoUI;

    public GameObject Checkmark;
    
    public GameObject AmountIconBG;

    public Animator Animator;

    public IngameBoosts boost;

    private RuntimeAnimatorController orgController;
    private IBoostButtonContainer container;
    private bool canClick;
    private bool isActive;

    public void SetBoost(IngameBoosts boost)
    {
        BoosterIcon.SetBoost(boost);
        this.boost = boost;

        // The count and its background appear only for a real, unlocked boost, which matches the
        // early returns in UpdateAmount.
        if (boost != IngameBoosts.None && boost.IsUnlocked())
        {
            UpdateAmount();
            AmountIconBG.gameObject.SetActive(true);
            Amount.gameObject.SetActive(true);
        }
        else
        {
            AmountIconBG.gameObject.SetActive(false);
            Amount.gameObject.SetActive(false);
        }

        BoostInfoUI.gameObject.SetActive(false);
        var button = gameObject.GetComponent<Button>();

        if (boost == IngameBoosts.None)
        {
            button.interactable = false;
        }
        else
        {
            button.interactable = true;
        }

        // The container is only looked up here, so SetBoost must run before BtnClick can use it.
        container = gameObject.transform.parent.gameObject.GetInterface<IBoostButtonContainer>();
    }

    public void BtnClick()
    {
        CloseAllCheckMarks();

        // A true result means the container handled the click itself, so no info popup is shown.
        if (!this.container.OnClick())
        {
            // Show info only if the total amount of boosters is less than 1
            if (CBBoostManager.Instance.GetAmountOfBoosts(boost) < 1)
            {
                if (!CBBoostManager.Instance.IsIngameBoost(this.boost))
                {
                    // Only show one info panel at a time
                    var boostbuttons = FindObjectsOfType<PreLevelBoostContainer>();
                    // For a pre-level boost, no popup opens while any pre-level button has its
                    // checkmark showing.
                    if (boostbuttons.Any(b => b.boostButton.Checkmark.activeSelf))
                        return;
                }

                // Show info on boost
                var boostInfo = (GameObject)Instantiate(Resources.Load("popups/BoosterInfoCanvas"));
                BoostInfoUI info = boostInfo.GetComponent<BoostInfoUI>();

                info.Show(boost);
            }
        }

        // Check if we are showing boost info in tutorial
        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying)
        {
            // Advances the tutorial step and restores the button's normal animator.
            TutorialManager.Instance.CurrentState.Next();

            SwitchController();
        }
    }

    public void SwitchController()
    {
        this.Animator.runtimeAnimatorController = orgController;
    }

    public void CloseAllCheckMarks()
    {
        var boostButtons = FindObjectsOfType<BoostButtonUI>();

        foreach (var boostButtonUI in boostButtons)
        {
            // The clicked button is skipped so its own container keeps its state.
            if (boostButtonUI != this)
            {
                var preLevelBoostContainers = boostButtonUI.gameObject.GetComponentInParent<PreLevelBoostContainer>();
                if (preLevelBoostContainers)
                {
                    preLevelBoostContainers.Deactivate();
                }
            }
        }
    }

    public void UpdateAmount(int tempAmount = 0)
    {
        if (boost == IngameBoosts.None)
        {
            return;
        }

        if (!boost.IsUnlocked())
        {
            return;
        }

        // While active, one unit counts as in use: a stored count of 2 shows "1", and a stored
        // count of 0 when inactive shows "+".
        int newAmount = Account.Instance.User.GetBoostCount(boost.Id()) + tempAmount;
        if (isActive)
        {
            newAmount--;
        }
        if (newAmount < 0)
        {
            newAmount = 0;
        }

        if (Amount != null)
        {
            // An active button shows "0" instead of "+", because the last unit is in use.
            if (isActive)
            {
                Amount.text = newAmount.ToString();
            }
            else
            {
                Amount.text = newAmount == 0 ? "+" : newAmount.ToString();
            }
        }
    }

    public void Activate()
    {
        // In-game boosts never get a checkmark, but they still count as active.
        if (!CBBoostManager.Instance.IsIngameBoost(this.boost))
        {
            Checkmark.SetActive(true);
        }

        isActive = true;
        UpdateAmount();
    }

    public void Deactivate()
    {
        Checkmark.SetActive(false);
        isActive = false;
        UpdateAmount();
    }

    //called by UI when the level is loaded
    public void OnPrelevelLoaded()
    {
        if (TutorialManager.Instance.SecondaryMechanicTutorialIsPlaying && boost == IngameBoosts.ColorBomb)
        {
            // The current controller is stored so SwitchController can restore it after the
            // tutorial step.
            orgController = Animator.runtimeAnimatorController;
            Animator.runtimeAnimatorController = Resources.Load("animations/Button_TutorialAnimation") as RuntimeAnimatorController;

            Animator.SetBool("AnimationSpawn", true);
        }
    }
}

/*
 * Keeps one boost slot's boost, its BoostButtonUI and CBBoostManager's active boost in step.
 * isClicked records whether the slot is toggled on.
 */
using UnityEngine;
using UI;

public class PreLevelBoostContainer : MonoBehaviour, IBoostButtonContainer
{
    //handles all activation and deactivation logic for boosts in the pre level popup

    public GameObject BoostButtonPrefab;
    public IngameBoosts IngameBoost;
    public bool isClicked { get; set; }
    public BoostButtonUI boostButton;

    public void SetBoost(IngameBoosts boost) {
        boostButton.SetBoost(boost);
        IngameBoost = boost;
    }

    public void SwitchAnimatorControler() {
        boostButton.SwitchController();
    } 

    public void Deactivate()
    {
        boostButton.UpdateAmount(0);
        isClicked = false;
        CBBoostManager.Instance.DeactivateBoost();
        boostButton.Deactivate();
    }

    /// <summary>
    /// Same as Deactivate except the button amount is set to 1 instead of 0.
    /// </summary>
    public void TemporaryDeactivate() {
        boostButton.UpdateAmount(1);
        isClicked = false;
        CBBoostManager.Instance.DeactivateBoost();
        boostButton.Deactivate();
    }

    public void Activate()
    {
        CBBoostManager.Instance.ActivateBoost(IngameBoost);
        boostButton.Activate();
        isClicked = true;
    }

    /// <summary>
    /// Returns true only when this click activated a boost. A locked boost leaves state unchanged;
    /// a clicked slot is deactivated. With zero boosts in stock isClicked still becomes true
    /// without activation, so the next click goes through Deactivate.
    /// </summary>
    public bool OnClick()
    {
        if (!IngameBoost.IsUnlocked()){
            return false;
        }
        if (isClicked)
        {
            Deactivate();
            return false;
        }
        else
        {
            isClicked = true;
            if (CBBoostManager.Instance.GetAmountOfBoosts(IngameBoost) > 0) {
                Activate();
                return true;
            }
            else {
                return false;
            }
        }
    }

    public void OnPreleveLoaded() {
        boostButton.OnPrelevelLoaded();
    }
}

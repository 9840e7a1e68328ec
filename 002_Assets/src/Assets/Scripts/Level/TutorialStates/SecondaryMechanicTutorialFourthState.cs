/*
 * Runs a coroutine on TutorialManager that checks every frame until the first recipe no longer
 * needs the sugar bowl, then calls Next to move to SecondaryMechanicTutorialFifthState. While the
 * sugar bowl is the active ingredient, the dialog and help pointer show. With any other ingredient
 * active, the overlay returns with the first bowl and its third ingredient on top.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SecondaryMechanicTutorialFourthState : ITutorialState
{
    SecondaryMechanicUI sm;

    public void OnEnter() {
        GameObject mechanicsMenu = GameObject.Find("SecondaryMechanicCanvas(Clone)");
        sm = mechanicsMenu.GetComponent<SecondaryMechanicUI>();
        // This state is not a MonoBehaviour, so TutorialManager has to host the coroutine.
        TutorialManager.Instance.StartCoroutine(TutorialCoroutine());
    }

    IEnumerator TutorialCoroutine() {
        sm.ActiveIngredient = Ingredient.SugarBowl;
        while (sm.recipeUI1.NeedsIngredient(Ingredient.SugarBowl)) {
            if (sm.ActiveIngredient == Ingredient.SugarBowl) {
                // Checking activeInHierarchy keeps the dialog from being shown again on every
                // frame.
                if (!sm.TutorialDialog.gameObject.activeInHierarchy) {
                    sm.TutorialOverlay.SetActive(false);
                    sm.TutorialDialog.Show(null, LocalizationManager.GetString("tutorial_secondary_mechanic_4"), TutorialAvatarImages.Marshall, true);
                    sm.TutorialHelpPointer.SetActive(true);
                    sm.TutorialDialog.transform.SetAsLastSibling();
                    sm.TutorialHelpPointer.transform.parent.SetAsLastSibling();
                }
            } else {
                sm.TutorialDialog.gameObject.SetActive(false);
                sm.TutorialOverlay.SetActive(true);
                sm.TutorialHelpPointer.SetActive(false);
                sm.TutorialOverlay.transform.SetAsLastSibling();
                sm.Bowl1.transform.SetAsLastSibling();
                sm.Bowl1.Ingredients[2].transform.SetAsLastSibling();
            }
            yield return null;
        }
        Next();
    }

    public void Next()
    {
        TutorialManager.Instance.CurrentState = new SecondaryMechanicTutorialFifthState();
    }

    public void OnExit() {
        sm.TutorialOverlay.SetActive(false);
    }        
}

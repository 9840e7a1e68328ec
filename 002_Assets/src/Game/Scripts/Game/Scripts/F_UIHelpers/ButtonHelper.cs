/*
 * Hides a button by disabling it and its animator, then running a coroutine on the button itself.
 * The coroutine bumps the scale by 10 percent and lerps it toward zero for about half a second,
 * with t rising at twice deltaTime, before deactivating the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ButtonHelper {
    public static void RemoveButton(GameObject buttonGameObject) {
        RemoveButton(buttonGameObject.GetComponent<Button>());
    }

    public static void RemoveButton(Button button) {
        Animator anim = button.GetComponent<Animator>();
        if (anim != null) anim.enabled = false;
        button.enabled = false;
        button.StartCoroutine(Remove(button));
    }

    static IEnumerator Remove(Button button) {
        float t = 0;
        button.transform.localScale *= 1.1f;
        while (t < 1f) {
            t += Time.deltaTime * 2f;
            yield return null;
            button.transform.localScale = Vector3.Lerp(button.transform.localScale, Vector3.zero, t);
        }
        button.gameObject.SetActive(false);
    }
}

/*
 * One icon in the goals panel. AddTarget sets it up for a color or a special object and shows the
 * icon child whose name matches the lower-cased enum name. UpdateNumLeft counts down one hit per
 * call and swaps the number for a check mark at zero.
 */
using UnityEngine;
using UnityEngine.UI;
public class UITarget : MonoBehaviour {

    public GameObject[] colors;
    public Text numLeft;
    public GameObject CheckMark;

    private int numLeftInt;
    [HideInInspector]
    public bool IsSpecialObject;
    [HideInInspector]
    public SpecialObjectType SpecialObjectType;
    [HideInInspector]
    public M3Color targetColor;
    public Animator animator;
    bool reachedGoal;

	public void AddTarget(M3Color color, int num)
    {
        targetColor = color;
        numLeftInt = num;
        // A count of zero or less hides the number. The check mark is also hidden, so the target
        // starts neither counted nor done.
        if (num > 0)
        {
            numLeft.text = numLeftInt.ToString();
            numLeft.gameObject.SetActive(true);
        } else
        {
            numLeft.gameObject.SetActive(false);
        }

        // All icons are hidden first so that only the matching child stays visible; if no name
        // matches, no icon shows. For example, a value named Red would match a child named "red".
        foreach (GameObject go in colors)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in colors)
        {
            if (go.name == color.ToString().ToLower())
            {
                go.SetActive(true);
                break;
            }
        }

        CheckMark.SetActive(false);
    }

    /// <summary>
    /// Unlike the color overload, this sets IsSpecialObject and the type. The color overload never
    /// sets IsSpecialObject back to false.
    /// </summary>
    public void AddTarget(SpecialObjectType type, int num)
    {
        targetColor = M3Color.NONE;
        numLeftInt = num;

        IsSpecialObject = true;
        SpecialObjectType = type;

        if (num > 0)
        {
            numLeft.text = numLeftInt.ToString();
            numLeft.gameObject.SetActive(true);
        }
        else
        {
            numLeft.gameObject.SetActive(false);
        }

        foreach (GameObject go in colors)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in colors)
        {
            if (go.name == type.ToString().ToLower())
            {
                go.SetActive(true);
                break;
            }
        }

        CheckMark.SetActive(false);
    }

    public void UpdateNumLeft()
    {
        // For example, a count of 1 becomes 0, which hides the number and shows the check. Further
        // calls go below zero, still update the hidden text, and trigger the wobble each time.
        numLeftInt--;
        if (numLeftInt <= 0)
        {
            numLeft.gameObject.SetActive(false);
            CheckMark.SetActive(true);
            if (!reachedGoal)
            {
                reachedGoal = true;
            }
        }
        animator.SetTrigger("target_wobble");
        numLeft.text = numLeftInt.ToString();
    }
}

/*
 * A tutorial dialog panel that shows text and one avatar. When it is given a callback, it closes
 * itself on the first click made more than a second after it appeared.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UITutorialDialog : MonoBehaviour
{
    public Text Text;
    public GameObject NextArrow;
    public GameObject Ellie;
    public GameObject CandyKing;
    public GameObject Marshall;
    Action callback;
    float timeShown;
    public bool Modifiable = true;

    /// <summary>
    /// A null text keeps the previous text, shouldSwipe hides the next arrow, and SetAsLastSibling
    /// draws the panel above its siblings.
    /// </summary>
    public void Show(Action callback, string text = null, TutorialAvatarImages avatar = TutorialAvatarImages.Marshall, bool shouldSwipe = false)
    {
        if(text != null)
        {
            Text.text = text;
        }
        SetUpAvatarImage(avatar);
        this.callback = callback;
        gameObject.SetActive(true);
        NextArrow.SetActive(!shouldSwipe);
        timeShown = Time.time;
        gameObject.transform.SetAsLastSibling();
    }

    void SetUpAvatarImage(TutorialAvatarImages avatar) 
    {
        // All three avatars are turned off first, so one stays active for a listed value and none
        // for any other.
        Ellie.SetActive(false);
        CandyKing.SetActive(false);
        Marshall.SetActive(false);
		switch(avatar)
		{
			case TutorialAvatarImages.Ellie:
				Ellie.SetActive(true);
				break;
			case TutorialAvatarImages.CandyKing:
				CandyKing.SetActive(true);
				break;
			case TutorialAvatarImages.Marshall:
				Marshall.SetActive(true);
				break;
			default:
				break;
		}
    }
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}

    public void Update()
    {
        // Shown at Time.time 10.0, a click at 10.8 is ignored (10 < 9.8 is false) and one at 11.2
        // closes it; deactivating before the callback keeps a callback that reshows the panel from
        // being undone.
        if (Input.GetMouseButtonDown(0) && timeShown < Time.time - 1 && callback != null)
        {
            gameObject.SetActive(false);
            callback();
        }
    }
}

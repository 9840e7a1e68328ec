/*
 * A rate-us popup. Awake binds its canvas to the in-game UI camera, and Rate asks UniRate to rate
 * when a network is available. Close uses the toggle to message UniRate whether to stop asking or
 * to remind later.
 */
using UnityEngine;
using UnityEngine.UI;

internal class RateUsPanel : UIBasePopupMenu
{
    public Toggle dontAskAgain;

    public override void Awake()
    {
        Canvas c = GetComponent<Canvas>();
        c.worldCamera = UIIngame.Instance.UICamera;
        base.Awake();
    }

    public void Rate()
    {
        UniRate.Instance.RateIfNetworkAvailable();
        base.Close();
    }

    public void Close()
    {
        if (dontAskAgain.isOn)
        {
            UniRate.Instance.SendMessage("UniRateUserDeclinedPrompt");
        }
        else
        {
            UniRate.Instance.SendMessage("UniRateUserWantRemind");
        }
        base.Close();
    }
}

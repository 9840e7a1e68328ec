/*
 * Base for world-map popups that register with CBPopupStack. Show pushes and activates the object,
 * Hide pops and deactivates it, and every enable plays the popup sound. Calls to Show and Hide
 * should be paired so the stack stays balanced.
 */
using UnityEngine;
using Facebook.MiniJSON;

public class WorldPopupBase : MonoBehaviour
{

    public virtual bool Show()
    {
        CBPopupStack.Instance.Push(gameObject);
        gameObject.SetActive(true);
        return true;
    }
    
    /// <summary>
    /// Close routes through Hide, so an override of Hide also changes Close.
    /// </summary>
    public virtual void Close()
    {
        Hide();
    }

    public virtual void OnEnable()
    {
        CBAudioManager.Instance.PlaySound("general_popup");
    }

    public virtual void Hide()
    {
        CBPopupStack.Instance.Pop();
        gameObject.SetActive(false);
    }

    public virtual void OnAnimationRemove()
    {
        
    }
}

/*
 * Base class for popups: it pushes itself on the popup stack when created and plays a sound on
 * each enable. Close plays the out animation and pops the stack, and the animation's
 * OnAnimationRemove event then destroys the object. OpenPopup creates child popups layered above
 * this one.
 */
using UnityEngine;

public class UIBasePopupMenu : MonoBehaviour
{
  public Animator Animator;
  public delegate void OnCloseEventDelegate();
  public OnCloseEventDelegate OnClose;

  protected bool shouldDestroyAfterAnimation = false;
  protected bool triggeredByAnimation = false;
  protected bool hasRunAnimationRemove = false;

  public virtual void Awake()
  {
    CBPopupStack.Instance.Push(gameObject);
  }

  public virtual void OnEnable()
  {
    CBAudioManager.Instance.PlaySound("general_popup", 0f, 0.5f);
  }

  /// <summary>
  /// PlayCloseAnimation clears the flags, so they are set after it. This leaves shouldDestroy true
  /// and triggeredByAnimation false, and OnAnimationRemove then destroys the object without popping
  /// the stack a second time.
  /// </summary>
  public virtual void Close()
  {
    PlayCloseAnimation();
    shouldDestroyAfterAnimation = true;
    triggeredByAnimation = false;
    if (OnClose != null)
    {
      OnClose();
    }
    CBPopupStack.Instance.Pop();
  }

  public virtual void CloseWithoutAnimation()
  {
    triggeredByAnimation = false;
    if (OnClose != null)
    {
      OnClose();
    }
    CBPopupStack.Instance.Pop();
    Destroy(gameObject);
  }

  public void PlayCloseAnimation()
  {
    hasRunAnimationRemove = false;
    shouldDestroyAfterAnimation = false;
    triggeredByAnimation = true;
    if (Animator != null)
      Animator.Play("menu_out");
  }

  /// <summary>
  /// Places the new popup's canvas one sorting order above this popup's (or at 1 if this has no
  /// canvas), adds onCloseDelegate to it, and positions it one unit along negative z from this
  /// popup.
  /// </summary>
  public virtual GameObject OpenPopup(string resourceName, OnCloseEventDelegate onCloseDelegate = null)
  {
    GameObject popup = (GameObject)Instantiate(Resources.Load(resourceName));
    Canvas canvas = popup.GetComponent<Canvas>();
    if (canvas == null)
    {
      canvas = popup.GetComponentInChildren<Canvas>();
    }
    if (canvas != null)
    {
      Canvas myCanvas = GetComponent<Canvas>();
      if (!myCanvas)
      {
        myCanvas = GetComponentInChildren<Canvas>();
      }

      if (!myCanvas)
      {
        canvas.sortingOrder = 1;
      }
      else
      {
        canvas.sortingOrder = myCanvas.sortingOrder + 1;
      }
    }

    UIBasePopupMenu baseMenu = popup.GetComponent<UIBasePopupMenu>();
    if (baseMenu && onCloseDelegate != null)
    {
      baseMenu.OnClose += onCloseDelegate;
    }
	
    popup.transform.position = transform.position - Vector3.forward;

    return popup;
  }

  /// <summary>
  /// With both flags set, closing goes through CloseWithoutAnimation; with only shouldDestroy set,
  /// the object is destroyed directly. With neither flag, only the run is recorded.
  /// </summary>
  public virtual void OnAnimationRemove()
  {
    hasRunAnimationRemove = true;
    if (triggeredByAnimation && shouldDestroyAfterAnimation)
    {
      CloseWithoutAnimation();
    }
    else if (shouldDestroyAfterAnimation)
    {
      Destroy(gameObject);
    }
  }
}

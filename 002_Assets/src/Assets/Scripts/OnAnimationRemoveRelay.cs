/*
 * Forwards an animation event's OnAnimationRemove call to Receiver by SendMessage.
 */
using UnityEngine;

public class OnAnimationRemoveRelay : MonoBehaviour
{
  public GameObject Receiver;

  public void OnAnimationRemove()
  {
    Receiver.SendMessage("OnAnimationRemove");
  }
}

/*
 * Delays a button's click invocation by DelayTime seconds; clicks that arrive during the wait are
 * ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[AddComponentMenu("UI/Sweet Button", 30)]
public class SweetButton : Button
{

  bool isClicked = false;
  public float DelayTime = 0.3f;

	public override void OnPointerClick(PointerEventData eventData)
  {
    StartCoroutine(DelayedClick(eventData));
	}

  public override void OnPointerDown(PointerEventData eventData)
  {
    base.OnPointerDown(eventData);
  }

  /// <summary>
  /// isClicked covers the whole wait, so a second tap in that window exits at once and triggers no
  /// click.
  /// </summary>
  IEnumerator DelayedClick(PointerEventData eventData)
  {
    if (isClicked)
      yield break;
    isClicked = true;
    yield return new WaitForSeconds(DelayTime);
    base.OnPointerClick(eventData);
    isClicked = false;
  }
}

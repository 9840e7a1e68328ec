using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// on start set the drag threshold for the event system to a value calculated by the DPI
/// 
/// usage: 
/// Attach this script to an gameobject.
/// If you dont want to attach it to the object that has all the eventsystems
/// scripts attached, then set the reference of the selected GUI Eventsystem to
/// the script. That way the drag threshold will be calculated on that system
/// </summary>

[RequireComponent(typeof(EventSystem))]
public class EvenSystemExtension : MonoBehaviour 
{
	const float inchToCm = 2.54f;
	[SerializeField]
	EventSystem eventSystem;
	[SerializeField]
	float dragThresholdCM = 0.5f;

	void Start()
	{
		// RequireComponent guarantees an EventSystem on this object as the fallback.
		if(eventSystem == null) 
		{
			eventSystem = this.GetComponent<EventSystem>();
		}
		SetDragThreshold();
	}

	void SetDragThreshold() 
	{
		if(eventSystem != null)
		{
			// Centimetres to pixels, truncated. For example, 0.5 cm at 320 dpi is 0.5*320/2.54 ≈
			// 62.99, giving 62. When Screen.dpi reports 0 the threshold becomes 0.
			eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm);
		}
	}
}

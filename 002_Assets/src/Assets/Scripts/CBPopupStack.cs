using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The popups open now, the last opened on top. The back button (Escape) closes the top popup, as its close button
// does, and notes the time so the scene does not take the same press as its own back action.
public class CBPopupStack : MonoBehaviour
{
	private static CBPopupStack instance;
	private readonly List<GameObject> popups = new List<GameObject>();

	public float LastEscapeTime = -1f;

	public static CBPopupStack Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("CBPopupStack");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<CBPopupStack>();
			}
			return instance;
		}
	}

	// Popups destroyed with their scene, or without closing, no longer count.
	public bool IsPopupOpen
	{
		get
		{
			popups.RemoveAll(p => p == null);
			return popups.Count > 0;
		}
	}

	public void Push(GameObject popup)
	{
		popups.Remove(popup);
		popups.Add(popup);
	}

	public void Pop()
	{
		if (IsPopupOpen)
		{
			popups.RemoveAt(popups.Count - 1);
		}
	}

	// After every Update, so that scripts checking IsPopupOpen this frame still see the popup.
	private void LateUpdate()
	{
		if (!Input.GetKeyDown(KeyCode.Escape) || !IsPopupOpen)
		{
			return;
		}
		LastEscapeTime = Time.time;
		GameObject top = popups[popups.Count - 1];
		foreach (MonoBehaviour script in top.GetComponents<MonoBehaviour>())
		{
			MethodInfo close = script.GetType().GetMethod("Close", BindingFlags.Public | BindingFlags.Instance, null, new System.Type[0], null);
			if (close != null)
			{
				close.Invoke(script, null);
				return;
			}
		}
		Pop();
	}
}

/*
 * Returns the T on the GameObject, adding a new T only when GetComponent finds none.
 */
using UnityEngine;

public static class MonoBehaviourExtentions 
{
	public static T GetOrAddComponent<T>(this GameObject o) where T : Component
	{
		T component = o.GetComponent<T>();

		if(component == null)
		{
			return o.AddComponent<T>();
		}

		return component;
	}	
}

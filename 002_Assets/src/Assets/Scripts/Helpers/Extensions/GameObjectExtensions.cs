/*
 * Returns the first component on the object that implements interface T, or null. A T that is not
 * an interface logs an error and returns null.
 */
using System.Linq;
using UnityEngine;

internal static class GameObjectExtensions
{
    public static T GetInterface<T>(this GameObject inObj) where T : class
    {
        if (!typeof(T).IsInterface)
        {
            Debug.LogError(typeof(T).ToString() + ": is not an actual interface!");
            return null;
        }

        return inObj.GetComponents<Component>().OfType<T>().FirstOrDefault();
    }
}

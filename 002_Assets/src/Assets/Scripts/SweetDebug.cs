/*
 * Logs an error when the condition is false; execution goes on regardless.
 */
using UnityEngine;

public static class SweetDebug
{
	public static void Assert(bool condition, string message)
	{
		if (!condition)
		{
			Debug.LogError("Assertion failed: " + message);
		}
	}
}

/*
 * Pooled UI label that shows a given string; Reset is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingText : MonoBehaviour, IPoolableObject
{
	public Text Text;
	
	public void DisplayText(string txt)
	{
		Text.text = txt;
	}
	
	public void Reset()
	{
	}
}

/*
 * Shows the remaining chocolates as "x" plus the count, with negative counts clamped to x0.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChocoPanel : MonoBehaviour {

	public Text NumLeftText;
	
	public void Show()
	{
		gameObject.SetActive(true);
	}
	
	public void UpdateChocolatesLeft(int chocosLeft)
	{
		NumLeftText.text = "x" + Mathf.Max(0, chocosLeft);
	}
}

/*
 * Counts dig-dug end tiles under the grid that are not yet connected and shows that number; once
 * the count reaches zero, a check mark replaces it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UIDigDugPanel : MonoBehaviour {

	public Text NumLeftText;
	public GameObject CheckMark;
	
	public void Show()
	{
		CheckMark.SetActive(false);
		gameObject.SetActive(true);
	}
	
	public void UpdateTilesLeft()
	{
		int endsNotConnectedCount = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<DigDugTile>().Count(t => t.IsEndTile && !t.IsConnected);
		if (endsNotConnectedCount < 1)
		{
			NumLeftText.gameObject.SetActive(false);
			CheckMark.SetActive(true);
		}
		else
		{
			NumLeftText.text = endsNotConnectedCount.ToString();
		}
	}
	
	public void HideObject()
	{
		gameObject.SetActive(false);
	}
}

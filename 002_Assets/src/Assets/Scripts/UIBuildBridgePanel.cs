/*
 * Counts the enabled unfinished bridge tiles under the grid's tile container and shows that
 * number, or a check mark once none remain.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UIBuildBridgePanel : MonoBehaviour {

	public Text NumLeftText;
	public GameObject CheckMark;
	
	public void Show()
	{
		CheckMark.SetActive(false);
		gameObject.SetActive(true);
	}
	
	public void UpdateBridgePartsLeft()
	{
		int count = Match3Grid.Instance.tilesContainer.GetComponentsInChildren<UnfinishedBridgeTile>().Count(b => b.enabled);
		if (count < 1)
		{
			NumLeftText.gameObject.SetActive(false);
			CheckMark.SetActive(true);
		}
		else
		{
			NumLeftText.text = "" + count;
		}
	}
	
	public void HideObject()
	{
		gameObject.SetActive(false);
	}
	
}

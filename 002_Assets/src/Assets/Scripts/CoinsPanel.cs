using UnityEngine;
using UnityEngine.UI;

// The coin counter of the world map and the level: shows the player's coins, less the coins a hidden treasure
// pretends to have taken until its gems are handed out (HiddenTreasurePopup).
public class CoinsPanel : MonoBehaviour
{
	public static int FakeSpentCoins;

	public Text Amount;

	private void Update()
	{
		if (Amount != null)
		{
			Amount.text = (UserPrefs.GetInt("Coins", 0) - FakeSpentCoins).ToString();
		}
	}
}

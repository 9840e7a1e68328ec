/*
 * Shows one in-game boost with its icon and remaining count, and toggles it as the grid's selected
 * boost when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIBoostButton : MonoBehaviour
{
  public Image icon;
  public Text numLeft;
  public IngameBoosts currentBoost;
  public List<BoostSpriteMap> boostSprites;

  /// <summary>
  /// Uses the first sprite mapped to the boost; with no match the icon keeps its sprite.
  /// </summary>
  public void InitBoostButton(IngameBoosts boost, int num)
  {
    currentBoost = boost;
    foreach (BoostSpriteMap map in boostSprites)
    {
      if (map.boost == boost)
      {
        icon.sprite = map.sprite;
        break;
      }
    }
    numLeft.text = num.ToString();
  }

  /// <summary>
  /// Clicking the already-selected boost clears the selection to None; clicking any other boost
  /// selects it.
  /// </summary>
  public void OnClickToggleBoost()
  {
    print(currentBoost);
    if (Match3Grid.Instance.selectedBoost == currentBoost)
    {
      Match3Grid.Instance.selectedBoost = IngameBoosts.None;
    }
    else
    {
      Match3Grid.Instance.selectedBoost = currentBoost;
    }
  }

  public void BoostUsed(int num)
  {
    numLeft.text = num.ToString();
  }
}

/// <summary>
/// One entry of the inspector list that pairs a boost with its icon.
/// </summary>
[System.Serializable]
public class BoostSpriteMap
{
  public IngameBoosts boost;
  public Sprite sprite;
}

/*
 * Manages the row of booster slots for a level. AddBoost keeps only the in-game boosts, assigns
 * them to slots in order and sets the remaining slots to None, then shows the row. Showing also
 * hooks tutorial and end-game events that switch the buttons' interactivity. BoostUsed and
 * DeactivateBooster act only on the first slot whose boost type matches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIBoosts : MonoBehaviour {
	
	public GameObject BoosterOverlay;
	public GameObject BoostSparkle;
	
	[SerializeField]
	public List<UIBooster> Boosters = new List<UIBooster>();
	
	public void Show()
	{
		gameObject.SetActive(true);
		
		TutorialManager.Instance.TutorialStarted += OnDisableButtons;
		TutorialManager.Instance.TutorialEnded += OnEnableButtons;
		
		Match3Grid.Instance.EndGameStarted += OnDisableButtons;
	}
	
	public void AddBoost(List<IngameBoosts> boosts)
	{
		List<IngameBoosts> boostsToShow = new List<IngameBoosts>();
		
		foreach (IngameBoosts boost in boosts)
		{
			if (CBBoostManager.Instance.IsIngameBoost(boost))
				boostsToShow.Add(boost);
		}
		
		if (boostsToShow.Count > 0)
		{
			for (int i = 0; i < Boosters.Count; i++)	
			{
				// With three slots and two qualifying boosts, slots 0 and 1 get those boosts and
				// slot 2 gets None; boosts beyond the slot count are not shown.
				if (boostsToShow.Count > i)
					Boosters[i].AddBooster(boostsToShow[i], 0);
				else
					Boosters[i].AddBooster(IngameBoosts.None, 0);
			}
			Show();
		}
	}
	
	public void BoostUsed(IngameBoosts boost)
	{
		foreach (UIBooster uiBoost in Boosters)
		{
			if (uiBoost.IngameBoost == boost)
			{
				uiBoost.BoostUsed();
				break;
			}
		}		
	}
	
	public void DeactivateBooster(IngameBoosts boost)
	{
		foreach (UIBooster uiBoost in Boosters)
		{
			if (uiBoost.IngameBoost == boost)
			{
				uiBoost.Deactivate();
				break;
			}
		}
	}
	
	public void UpdateAllBoostAmount()
	{
		foreach (UIBooster uiBoost in Boosters)
		{
			uiBoost.UpdateAmount();
		}
	}
	
	public void SparkleTapBooster()
	{
		foreach (UIBooster uiBoost in Boosters)
		{
			if (uiBoost.IngameBoost == IngameBoosts.Tap)
				GameObject.Instantiate(Resources.Load<GameObject>("effects/StarBurst"), uiBoost.transform.position + Vector3.back * 200, Quaternion.identity);
		}
	}
	
	private void OnDisableButtons()
	{
		foreach (UIBooster uiBoost in Boosters)
		{
			uiBoost.GetComponentInChildren<Button>().interactable = false;
		}
	}
	
	/// <summary>
	/// Slots holding None stay non-interactive when buttons are re-enabled after a tutorial.
	/// </summary>
	private void OnEnableButtons()
	{
		foreach (UIBooster uiBoost in Boosters)
		{
			if (uiBoost.IngameBoost == IngameBoosts.None)
				continue;
				
			uiBoost.GetComponentInChildren<Button>().interactable = true;
		}	
	}
}

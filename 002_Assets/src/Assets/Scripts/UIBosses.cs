/*
 * Shows a boss health bar and passes the boss's dangerous colours to the shared targets panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIBosses : MonoBehaviour {
	
	private const int healthOffset = 5;
	
	public Image HealthBar;
	public GameObject BossContainer;
	
	public GameObject HealthBarBoss;
	
	public void Show()
	{
		gameObject.SetActive(true);
	}
	
	public void SetHealth(int currentHealth, int maxHealth)
	{
		if (currentHealth == 0)
		{
			HealthBar.fillAmount = 0;
		}
		else
		{
			// Adding 5 to both values keeps a weak boss visibly filled: 1 of 20 gives 6/25 = 0.24
			// instead of 0.05. Only zero health empties the bar.
			HealthBar.fillAmount = (float) (currentHealth + healthOffset) / (float) (maxHealth + healthOffset);
		}
	}
	
	public void SetDangerousColors(List<M3ObjectSpawn> dangerousColors)
	{
		UIIngame.Instance.UITargets.SetupTargets(dangerousColors);
		UIIngame.Instance.UITargets.Show();
	}
}

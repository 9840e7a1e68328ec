/*
 * One popup handles both exiting and restarting a level and pushes itself onto the popup stack in
 * Awake. A GameObject name containing "restart" selects restart wording, and players with
 * unlimited lives get a separate warning set. If ingredients were collected, a notice with
 * singular or plural text is added. Confirm and Restart both log a level exit with the elapsed
 * play time. Confirm then loads the world scene; Restart retries, or opens the out-of-lives flow
 * when no lives remain.
 */
using UnityEngine;
using Assets.Scripts.Mechanics;
using UnityEngine.UI;
using System;

public class UIExitMenu : UIBasePopupMenu
{
	public GameObject IngredientsNotice;
	public Text IngredientsNoticeText;
	public Text IngredientsNoticeInfo;
	public Text WarningText;
	public Text ButtonText;

	public void Awake()
	{
		CBPopupStack.Instance.Push(gameObject);
		
		bool isExit = true;
		// The match ignores case, so "RestartMenu" and "restart_menu" both select restart wording.
		if (gameObject.name.ToLower().Contains("restart"))
		{
			isExit = false;
		}
		
		if (LifeManager.Instance.HasUnlimitedLife())
		{
			WarningText.text = LocalizationManager.GetString(isExit ?
				"menu_exit_unlimited_life_warning" : "menu_restart_unlimited_life_warning");
			ButtonText.text = LocalizationManager.GetString(isExit ? 
				"menu_exit_unlimited_life_confirm" : "menu_restart_unlimited_life_confirm");
		}
		else
		{
			WarningText.text = LocalizationManager.GetString(isExit ? 
				"menu_exit_warning" : "menu_restart_warning");
			ButtonText.text = LocalizationManager.GetString(isExit ? 
				"menu_exit_confirm" : "menu_restart_confirm");
		}
		
		int collected = CollectIngredientsManager.Instance.AmountOfCollectedIngredients();
		if (collected > 0)
		{
			IngredientsNoticeText.text = collected > 1 ? 
				LocalizationManager.GetFormattedString("ingredient_notice_description_plural", collected) : 
				LocalizationManager.GetFormattedString("ingredient_notice_description_singular", collected);
				
			IngredientsNoticeInfo.text = collected > 1 ? 
				LocalizationManager.GetString(isExit ? "ingredient_notice_exit_info_plural" : "ingredient_notice_restart_info_plural") : 
				LocalizationManager.GetString(isExit ? "ingredient_notice_exit_info_singular" : "ingredient_notice_restart_info_singular");
				
			IngredientsNotice.SetActive(true);
		}
	}
	
	public void Confirm()
	{
		// Elapsed time is wall-clock seconds since the game's StartTime, rounded to a whole number
		// by Convert.ToInt32.
		int elapsedSeconds = Convert.ToInt32((DateTime.Now - CandyBanditGame.Instance.StartTime).TotalSeconds);
		MetricsManager.ProgressionLevelExit(Match3Grid.Instance.currentLevel.LevelNumber, 0, elapsedSeconds);
		
		UIIngame.Instance.LoadScene("WorldScene", 0.5f);
		
		Close();
	}
	
	public void Restart()
	{
		int elapsedSeconds = Convert.ToInt32((DateTime.Now - CandyBanditGame.Instance.StartTime).TotalSeconds);
		MetricsManager.ProgressionLevelExit(Match3Grid.Instance.currentLevel.LevelNumber, 0, elapsedSeconds);
		
		CandyBanditGame.Instance.RestartPauseMenu = true;
		// With zero lives the restart goes to the out-of-lives flow instead of a retry.
		if (Assets.Account.Account.Instance.User.Lives > 0)
		{
			CandyBanditGame.Instance.TryAgainPauseMenu();
		}
		else
		{
			CandyBanditGame.Instance.OutOfLives();
		}
		
		Close();
	}
	
	public override void OnAnimationRemove()
	{
		Destroy(gameObject);
	}
}

/*
 * Shows the level-failed popup. Show counts consecutive failures of the same level in PlayerPrefs,
 * fills in the header and score, and lets each objective set up its layout through
 * GetCurrectGameObjective. It stores the retry and close callbacks and, after half a second,
 * embeds a friends high-score canvas. On the fourth consecutive failure, a player who has never
 * bought gems sees a buy-coins popup and the counter resets. Close runs the close callback,
 * TryAgain runs the retry callback, and CloseNoInvoke closes without running either.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using Assets.WelnoNix;

public class UIGameFailedEnding : UIBasePopupMenu
{	
	public Text HeaderLabel;
	public Text ScoreLabel;
	
	public UIGameFailedObjective OneObjective;
	public UIGameFailedObjective TwoObjectives;
	public UIGameFailedObjective ThreeObjectives;
	public UIGameFailedObjective FourObjectives;
	public UIGameFailedObjective FiveObjectives;
	public GameObject HighScoreContainer;
	public UIGameFailedObjective BossWon;
	
	private Action tryAgainAction;
	private Action closeAction;
	
	public GameObject CoinsPanel;
	
	public void Show(List<IGameSuccessObjective> gameSuccessObjectives, Action tryAgainAction, Action closeAction)
	{
		Debug.Log("Lastplayed " + PlayerPrefs.GetInt("LastPlayedLevel", 0) + "Current " + Match3Grid.Instance.currentLevel.LevelNumber);
		
		// Failing the same level again increments Fails, while a different level restarts it at 1
		// and is recorded. Failing level 12 three times in a row gives 1, 2, 3.
		if (PlayerPrefs.GetInt("LastFailedLevel", 0) == Match3Grid.Instance.currentLevel.LevelNumber)
		{
			PlayerPrefs.SetInt("Fails", PlayerPrefs.GetInt("Fails", 0) + 1);
		}
		else
		{
			PlayerPrefs.SetInt("Fails", 1);
			PlayerPrefs.SetInt("LastFailedLevel", Match3Grid.Instance.currentLevel.LevelNumber);
		}
		
		BossWon.gameObject.SetActive(false);
		
    	HeaderLabel.text = LocalizationManager.GetFormattedString("level_failed", GameSceneProperties.CurrentLevel);
		ScoreLabel.text = CandyBanditGame.Instance.CurrentScore.ToString();
		
		foreach (IGameSuccessObjective gso in gameSuccessObjectives)
		{
			gso.SetupFailedPanel(this);
		}
		
		LevelInfo levelInfo = new LevelInfo(GameSceneProperties.CurrentLevel);

		this.tryAgainAction = tryAgainAction;
		this.closeAction = closeAction;
		
		gameObject.SetActive(true);
		
		Debug.Log("Fails " + PlayerPrefs.GetInt("Fails", 0));
		Debug.Log("Hasbought" + bool.Parse(UserPrefs.GetString("HasBoughtGems", "false")));
		
		// The counter resets only when the popup appears. A player who has bought gems keeps
		// counting past 4 and does not reach 4 again until a different level resets the count to
		// 1.
		if (PlayerPrefs.GetInt("Fails", 0) == 4 && !bool.Parse(UserPrefs.GetString("HasBoughtGems", "false")))
		{
			UIIngame.Instance.ShowBuyCoinsPopup(CoinsPanel, OnCoinsPurchaseDone);
			PlayerPrefs.SetInt("Fails", 0);
		}
		
		StartCoroutine(ShowHighScoreCoroutine());
	}
	
	private void OnCoinsPurchaseDone()
	{
		
	}
	
	private IEnumerator ShowHighScoreCoroutine()
	{
		// After a half-second delay the high-score canvas is created inside the container, with
		// its size delta zeroed and its scale reset.
		yield return new WaitForSeconds(0.5f);
		GameObject obj = (GameObject) Instantiate(GameLibrary.Instance.Popups["FriendsHighScoreCanvas"]);
		obj.transform.parent = HighScoreContainer.transform;
		RectTransform rectTrans = obj.GetComponent<RectTransform>();
		rectTrans.sizeDelta = Vector2.zero;
		rectTrans.localScale = Vector3.one;
		
		FriendsHighScore gameFailedPopup = obj.GetComponent<FriendsHighScore>();
		gameFailedPopup.Show(GameSceneProperties.CurrentLevel);
	}

	public override void Close()
	{
		// No null check here, so Show must have stored the callbacks before Close runs.
		closeAction();
		base.Close();
	}
	
	public void CloseNoInvoke()
	{
		base.Close();
	}
	
	public void TryAgain()
	{
		tryAgainAction();
		base.Close();
	}
	
	/// <summary>
	/// n is the number of objectives. Values 1 to 5 activate that layout and hide the others. 0
	/// hides all five and returns BossWon without activating it; Show deactivates BossWon
	/// beforehand. Any other n returns null and leaves visibility unchanged.
	/// </summary>
	public UIGameFailedObjective GetCurrectGameObjective(int n)
	{
		switch (n)
		{
			case 0:
				OneObjective.gameObject.SetActive(false);
				TwoObjectives.gameObject.SetActive(false);
				ThreeObjectives.gameObject.SetActive(false);
				FourObjectives.gameObject.SetActive(false);
				FiveObjectives.gameObject.SetActive(false);
				return BossWon;
			case 1:
				OneObjective.gameObject.SetActive(true);
				TwoObjectives.gameObject.SetActive(false);
				ThreeObjectives.gameObject.SetActive(false);
				FourObjectives.gameObject.SetActive(false);
				FiveObjectives.gameObject.SetActive(false);
				return OneObjective;
			case 2:
				OneObjective.gameObject.SetActive(false);
				TwoObjectives.gameObject.SetActive(true);
				ThreeObjectives.gameObject.SetActive(false);
				FourObjectives.gameObject.SetActive(false);
				FiveObjectives.gameObject.SetActive(false);
				return TwoObjectives;
			case 3:
				OneObjective.gameObject.SetActive(false);
				TwoObjectives.gameObject.SetActive(false);
				ThreeObjectives.gameObject.SetActive(true);
				FourObjectives.gameObject.SetActive(false);
				FiveObjectives.gameObject.SetActive(false);
				return ThreeObjectives;
			case 4:
				OneObjective.gameObject.SetActive(false);
				TwoObjectives.gameObject.SetActive(false);
				ThreeObjectives.gameObject.SetActive(false);
				FourObjectives.gameObject.SetActive(true);
				FiveObjectives.gameObject.SetActive(false);
				return FourObjectives;
			case 5:
				OneObjective.gameObject.SetActive(false);
				TwoObjectives.gameObject.SetActive(false);
				ThreeObjectives.gameObject.SetActive(false);
				FourObjectives.gameObject.SetActive(false);
				FiveObjectives.gameObject.SetActive(true);
				return FiveObjectives;
		}
		return null;
	}
}

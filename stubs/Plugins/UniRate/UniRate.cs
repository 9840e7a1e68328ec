// Stand-in for UniRate: counts uses and events in PlayerPrefs, decides when to prompt, RateIt logs the store address.
using System;
using UnityEngine;

public class UniRate : MonoBehaviour
{
	static UniRate instance;

	public int usesUntilPrompt = 10;
	public int eventsUntilPrompt = 10;
	public float daysUntilPrompt = 3;
	public float remindPeriod = 1;
	public string appStoreAddress = "market://details?id=com.norsano.candybandit";

	public event Action OnPromptedForRating;

	public static UniRate Instance
	{
		get
		{
			if (instance == null)
			{
				var go = new GameObject("UniRate");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<UniRate>();
			}
			return instance;
		}
	}

	// One use per start of the game; the first use starts the days count.
	void Awake()
	{
		if (!PlayerPrefs.HasKey("UniRateFirstUse"))
			PlayerPrefs.SetString("UniRateFirstUse", DateTime.Now.ToBinary().ToString());
		PlayerPrefs.SetInt("UniRateUses", PlayerPrefs.GetInt("UniRateUses", 0) + 1);
	}

	static double DaysSince(string key)
	{
		long stamp;
		if (!long.TryParse(PlayerPrefs.GetString(key, ""), out stamp))
			return double.MaxValue;
		return (DateTime.Now - DateTime.FromBinary(stamp)).TotalDays;
	}

	public bool ShouldPromptForRating()
	{
		return PlayerPrefs.GetInt("UniRateDeclined", 0) == 0
			&& PlayerPrefs.GetInt("UniRateRated", 0) == 0
			&& PlayerPrefs.GetInt("UniRateUses", 0) >= usesUntilPrompt
			&& PlayerPrefs.GetInt("UniRateEvents", 0) >= eventsUntilPrompt
			&& DaysSince("UniRateFirstUse") >= daysUntilPrompt
			&& DaysSince("UniRateReminded") >= remindPeriod;
	}

	public void LogEvent(bool canPromptForRating)
	{
		PlayerPrefs.SetInt("UniRateEvents", PlayerPrefs.GetInt("UniRateEvents", 0) + 1);
		if (canPromptForRating && ShouldPromptForRating())
			ShowPrompt();
	}

	// The game shows its own rate-us popup from OnPromptedForRating.
	public void ShowPrompt()
	{
		Debug.Log("UniRate: prompt for rating");
		if (OnPromptedForRating != null)
			OnPromptedForRating();
	}

	public void RateIfNetworkAvailable()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
			RateIt();
	}

	public void RateIt()
	{
		PlayerPrefs.SetInt("UniRateRated", 1);
		Debug.Log("UniRate: open store " + appStoreAddress);
	}

	// Sent by the game's rate-us popup.
	public void UniRateUserDeclinedPrompt()
	{
		PlayerPrefs.SetInt("UniRateDeclined", 1);
	}

	public void UniRateUserWantRemind()
	{
		PlayerPrefs.SetString("UniRateReminded", DateTime.Now.ToBinary().ToString());
	}
}

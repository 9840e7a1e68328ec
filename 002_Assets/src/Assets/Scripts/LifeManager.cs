/*
 * Tracks a player's lives, capped at maxLives, with one life refilled every minutesBetweenLives
 * minutes and consumption suspended during an unlimited-life window. The life count, the next
 * refill time and the unlimited end time are persisted through UserPrefs and reloaded in Start,
 * which also publishes the singleton. ConsumeLife and AddLife change the count. Update grants
 * lives once nextLifeAt passes and reschedules it. Each count change replaces the local push that
 * announces a full refill.
 */
using UnityEngine;
using System;
using System.Globalization;
using Facebook.MiniJSON;


public class LifeManager : MonoBehaviour
{
	public const int maxLives = 5;
	private int currentLives = 5;
	public int minutesBetweenLives = 20;

	/// <summary>
	/// Assigned only at the end of Start, so Instance is null until the first LifeManager has
	/// started.
	/// </summary>
	private static LifeManager instance = null;
	private DateTime nextLifeAt;
	private DateTime unlimitedLifeUntil;

	private static string baseUrl = "life/";

	// Lives come back in real time: the clock starts at the process's start and moves with Time.realtimeSinceStartup,
	// which goes on while the game is paused or in the background.
	private static readonly DateTime clockStart = DateTime.UtcNow;
	private static DateTime UtcNow { get { return clockStart.AddSeconds(Time.realtimeSinceStartup); } }

	public static LifeManager Instance
	{
		get
		{
			return instance;
		}
	}

	public bool LifeWasConsumed
	{
		get;
		set;
	}

	public bool HasLives
	{
		get { return currentLives > 0; }
	}

	public int Lives
	{
		get { return currentLives; }
	}

	public bool HasMaxLives
	{
		get { return currentLives >= maxLives; }
	}

	/// <summary>
	/// Clamped to zero once nextLifeAt has passed, so callers never see a negative wait.
	/// </summary>
	public TimeSpan TimeUntilNextLife
	{
		get {
			if (UtcNow >= nextLifeAt)
			{
				return new TimeSpan(0, 0, 0);
			}
			return nextLifeAt - UtcNow;
		}
	}

	/// <summary>
	/// Unlike TimeUntilNextLife, this is not clamped and turns negative once the window has ended.
	/// </summary>
	public TimeSpan TimeLeftOfUnlimitedLife()
	{
		return unlimitedLifeUntil - UtcNow;
	}

	/// <summary>
	/// Missing keys fall back to a full count, a refill timer one interval ahead and an unlimited
	/// window that ends now, so it is already expired. Stored times are parsed with the invariant
	/// culture, matching how UpdateNextLifeTime and SetUnlimitedLifeMinutes write them.
	/// </summary>
	void Start()
	{
		currentLives = UserPrefs.GetInt("CurrentLives", maxLives); 
		nextLifeAt = UserPrefs.HasKey("NextLifeAt") 
			? DateTime.Parse(UserPrefs.GetString("NextLifeAt"), CultureInfo.InvariantCulture) 
			: UtcNow.AddMinutes(minutesBetweenLives);

		unlimitedLifeUntil = UserPrefs.HasKey("UnlimitedLifeUntil") 
			? DateTime.Parse(UserPrefs.GetString("UnlimitedLifeUntil"), CultureInfo.InvariantCulture) 
			: UtcNow;

		instance = this;
	}
	
	public void AddLife(int amount = 1, bool sendToServer = false)
	{
		// Clamps the result to 0 through maxLives, so a negative amount can remove lives without
		// going below zero.
		currentLives = Math.Min(maxLives, Math.Max(currentLives + amount, 0));
		UserPrefs.SetInt("CurrentLives", currentLives);
		UserPrefs.Save();
		SetFullLivesNotification();
	}

	/// <summary>
	/// During an unlimited-life window nothing changes, not even LifeWasConsumed.
	/// </summary>
	public void ConsumeLife(int amount = 1, bool ignoreResponse = false)
	{
		if (HasUnlimitedLife())
			return;

		LifeWasConsumed = true;
		//start the timer if player was at max lives
		if (currentLives == maxLives)
		{
			// Update stops moving nextLifeAt while lives are full, so the stored time is stale and
			// is reset to one full interval from now.
			UpdateNextLifeTime(UtcNow.AddMinutes(minutesBetweenLives));
		}

		currentLives = Math.Max(0, currentLives - amount);
		UserPrefs.SetInt("CurrentLives", currentLives);
		UserPrefs.Save();
		SetFullLivesNotification();
	}

	void Update()
	{
		// At full lives the refill timer stays frozen until ConsumeLife restarts it.
		if (currentLives >= maxLives)
		{
			return;
		}

		//Give new lives depending on how much time has passed
		if (UtcNow >= nextLifeAt) {
			AddLife(amount: 1, sendToServer: false);
			double minutesUnused = 0;
			// Example with 20-minute intervals, 1 life and nextLifeAt 50 minutes ago: the call
			// above gives the due life, making 2. Then 50 minutes yields 2 more lives with 10
			// minutes unused, so the count becomes 4 and the next life is set 20 - 10 = 10 minutes
			// from now.
			int livesGiven = GetNumberOfLivesFromTimeSpan(this.nextLifeAt, UtcNow, out minutesUnused);

			if (livesGiven > 0)
			{
				AddLife(amount: livesGiven, sendToServer: false);
			}

			if (currentLives < maxLives)
			{
				UpdateNextLifeTime(UtcNow.AddMinutes(minutesBetweenLives - minutesUnused));
				SetFullLivesNotification();
			}
		}

		//check to see if next lifetime is too far in the future.
        if ((nextLifeAt - UtcNow).TotalMinutes > minutesBetweenLives) {
			UpdateNextLifeTime(UtcNow.AddMinutes(minutesBetweenLives));
		}
	}

	/// <summary>
	/// Returns the whole intervals between from and to, capped at maxLives. The leftover minutes
	/// are reported only when those lives would not fill the count; otherwise minutesUnused stays
	/// 0.
	/// </summary>
	private int GetNumberOfLivesFromTimeSpan(DateTime from, DateTime to, out double minutesUnused)
	{
		double minutes = (to - from).TotalMinutes;
		int lives = (int)Math.Floor(minutes / minutesBetweenLives);

		minutesUnused = 0;
		if (currentLives + lives < maxLives)
		{
			minutesUnused = minutes - (lives * minutesBetweenLives);
		}
		
		return Math.Min(lives, maxLives);
	}

	/// <summary>
	/// Each change to nextLifeAt here is written straight to UserPrefs so the stored value matches
	/// memory.
	/// </summary>
	private void UpdateNextLifeTime(DateTime newNextLifeAt)
	{
		this.nextLifeAt = newNextLifeAt;

		UserPrefs.SetString("NextLifeAt", nextLifeAt.ToString(CultureInfo.InvariantCulture));
		UserPrefs.Save();
	}

	/// <summary>
	/// Reads through Instance rather than this. Shows the wait as mm:ss, and the minutes field
	/// drops whole hours.
	/// </summary>
	public string GetTimeToLifeText()
	{
		string timeText = string.Empty;
		if (!Instance.HasMaxLives)
		{
			TimeSpan span = Instance.TimeUntilNextLife;
			if (span.TotalSeconds >= 0)
			{
				timeText = string.Format("{0:00}:{1:00}",
				                        span.Minutes,
				                        span.Seconds);
			}
		}
		else {
			timeText = TextResource.GetString("lifeCounter.maxLivesMessage");
		}
		return timeText;
	}

	public bool HasUnlimitedLife()
	{
		return unlimitedLifeUntil >= UtcNow;
	}

	/// <summary>
	/// Starts the window from now and refills to maxLives, since AddLife clamps the amount.
	/// </summary>
	public void SetUnlimitedLifeMinutes(int minutes)
	{
		unlimitedLifeUntil = UtcNow.AddMinutes(minutes);
		UserPrefs.SetString("UnlimitedLifeUntil", unlimitedLifeUntil.ToString(CultureInfo.InvariantCulture));
		UserPrefs.Save();

		AddLife(amount: maxLives, sendToServer: false);
	}

	/// <summary>
	/// Replaces any pending lives notice with one timed for when the count reaches maxLives. With 2
	/// of 5 lives and 7 minutes until the next life, it fires after (5 - 1 - 2) * 20 + 7 = 47
	/// minutes. With one life missing, it fires when that life arrives and is skipped if that is 30
	/// seconds or less away. At full lives no notice is set.
	/// </summary>
	private void SetFullLivesNotification()
	{
		LocalPushWrapper.ClearAllOfType(NoticeType.NOTICE_LIVES);
		if (currentLives < maxLives - 1)
		{
			LocalPushWrapper.ScheduleNotice(NoticeType.NOTICE_LIVES, DateTime.Now.AddMinutes((maxLives - 1 - currentLives) * minutesBetweenLives).AddSeconds(TimeUntilNextLife.TotalSeconds), LocalizationManager.GetString("notification_lives_refilled"), string.Empty);
		}
		else if (currentLives < maxLives){
			if(TimeUntilNextLife.TotalSeconds > 30)
			{
				LocalPushWrapper.ScheduleNotice(NoticeType.NOTICE_LIVES, DateTime.Now.AddSeconds(TimeUntilNextLife.TotalSeconds), LocalizationManager.GetString("notification_lives_refilled"), string.Empty);
			}
		}
	}
}

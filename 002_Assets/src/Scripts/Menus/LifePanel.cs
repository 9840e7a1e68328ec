/*
 * Refreshes the lives widget four times a second. It shows the life count, then either the
 * unlimited-life timer with its icon, or the regular icon with a full label or a countdown to the
 * next life, and toggles the add icons to match.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

internal class LifePanel : MonoBehaviour
{
    public Text NumberOfLives;
    public Text LifeCounter;
    public GameObject LifeIcon;
    public GameObject AddIconNormal;
    public GameObject AddIconGray;
    public GameObject UnlimitedLifeIcon;

    /// <summary>
    /// Seconds until the next refresh; counts down in Update and resets to 0.25.
    /// </summary>
    private float updateTimer = 0.25f;
    

    private void Update()
    {
        if (updateTimer > 0)
        {
            updateTimer -= Time.deltaTime;
            return;
        }

        updateTimer = 0.25f;

        NumberOfLives.text = Assets.Account.Account.Instance.User.Lives.ToString();
        
        // Unlimited life replaces the regular icon and hides both add icons.
        if (LifeManager.Instance.HasUnlimitedLife())
        {
            if (UnlimitedLifeIcon && !UnlimitedLifeIcon.activeSelf) UnlimitedLifeIcon.SetActive(true);
            if (LifeIcon && LifeIcon.activeSelf) LifeIcon.SetActive(false);
            if (AddIconGray && AddIconGray.activeSelf) AddIconGray.SetActive(false);
            if (AddIconNormal && AddIconNormal.activeSelf) AddIconNormal.SetActive(false);

            TimeSpan ts = LifeManager.Instance.TimeLeftOfUnlimitedLife();
            // Only the minutes and seconds components appear, e.g. 1 hour 5 minutes 3 seconds
            // shows "05:03".
            LifeCounter.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);

        }
        else
        {
            if (LifeIcon && !LifeIcon.activeSelf) LifeIcon.SetActive(true);
            if (UnlimitedLifeIcon && UnlimitedLifeIcon.activeSelf) UnlimitedLifeIcon.SetActive(false);

            if (Assets.Account.Account.Instance.User.HasMaxLives())
            {
                LifeCounter.text = " " + LocalizationManager.GetString("life_panel_full");

                // The icons are swapped only while the gray one is hidden, so repeated ticks do
                // not reapply them.
                if (!AddIconGray.activeSelf)
                {
                    AddIconGray.SetActive(true);
                    AddIconNormal.SetActive(false);
                }
            }
            else
            {
                TimeSpan t = Assets.Account.Account.Instance.User.GetTimeToNextLife();
                LifeCounter.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
                // The normal add icon shows while lives are below the maximum.
                if (!AddIconNormal.activeSelf)
                {
                    AddIconNormal.SetActive(true);
                    AddIconGray.SetActive(false);
                }
            }
        }
    }
}

/*
 * Plays a named sound through CBAudioManager and drops any request made within 0.05 seconds of the
 * previous one.
 */
using UnityEngine;

public class UISoundPlayerRelay : MonoBehaviour
{
    private float lastSound;

    public void Play(string clipname)
    {
        if (lastSound > Time.time-0.05)
        {
            return;
        }
        lastSound = Time.time;
        CBAudioManager.Instance.PlaySound(clipname);
    }
}

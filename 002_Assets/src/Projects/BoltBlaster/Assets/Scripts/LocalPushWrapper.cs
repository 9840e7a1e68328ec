/*
 * Forwards clearing and scheduling of local notifications to LocalPushWrapperAndroid, but
 * schedules only when a stored preference allows it.
 */
using System;
using UnityEngine;

public class LocalPushWrapper
{
	public static void ClearAll()
	{
		LocalPushWrapperAndroid.ClearAll();
	}

	public static void ClearAllOfType(NoticeType t)
	{
		LocalPushWrapperAndroid.ClearAllOfType(t);
	}

	public static void ClearWithCustomId(string id)
	{
		LocalPushWrapperAndroid.ClearWithCustomId(id);
	}

	public static void ScheduleNotice(NoticeType t, DateTime fireDate, string message, string customId = "")
	{
		// A missing key defaults to 1, so only a stored 0 blocks scheduling.
		if (PlayerPrefs.GetInt("notifications_enabled", 1) != 0)
		{
			LocalPushWrapperAndroid.ScheduleNotice(t, fireDate, message, customId);
		}
	}
}

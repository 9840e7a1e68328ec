using System;
using System.Collections.Generic;
using UnityEngine;

// Stand-in for the Android local notifications that LocalPushWrapper schedules: the notices are kept and logged,
// and those whose time has come are shown in the log when the game checks; nothing reaches a device.
public static class LocalPushWrapperAndroid
{
	public class Notice
	{
		public NoticeType Type;
		public DateTime FireDate;
		public string Message;
		public string CustomId;
	}

	public static readonly List<Notice> Scheduled = new List<Notice>();

	public static void ScheduleNotice(NoticeType type, DateTime fireDate, string message, string customId)
	{
		Scheduled.Add(new Notice { Type = type, FireDate = fireDate, Message = message, CustomId = customId });
		Debug.Log("Notification scheduled for " + fireDate.ToString("u") + ": " + message);
	}

	public static void ClearAll()
	{
		Scheduled.Clear();
	}

	public static void ClearAllOfType(NoticeType type)
	{
		Scheduled.RemoveAll(n => n.Type == type);
	}

	public static void ClearWithCustomId(string customId)
	{
		Scheduled.RemoveAll(n => n.CustomId == customId);
	}

	public static void CheckForNotifications()
	{
		foreach (Notice notice in Scheduled.FindAll(n => n.FireDate <= DateTime.Now))
		{
			Debug.Log("Notification: " + notice.Message);
			Scheduled.Remove(notice);
		}
	}
}

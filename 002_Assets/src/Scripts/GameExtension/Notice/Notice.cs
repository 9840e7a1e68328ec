/*
 * Categories of local notices, including a seven-day come-back reminder.
 */
using UnityEngine;

public enum NoticeType
{
    NOTICE_GENERIC,
    NOTICE_LIVES,
    NOTICE_BAKERY,
    COME_BACK_7_DAYS,
}

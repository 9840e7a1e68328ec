/*
 * Data for a scheduled local notice: type, id, fire time and body text.
 */
using UnityEngine;

public struct LocalNoticeInfo
{
    public NoticeType type;
    public string id;
    public System.DateTime fireDate;
    public string body;
}

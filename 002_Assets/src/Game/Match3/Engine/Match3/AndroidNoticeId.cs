/*
 * Identifies an Android local notice by its type and numeric id.
 */
using UnityEngine;

public struct AndroidNoticeId
{
    public NoticeType type;
    public int id;
}

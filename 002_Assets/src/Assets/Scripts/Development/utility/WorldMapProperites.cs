/*
 * Static scene-spanning state shared by the world map and level flow. It holds one-shot flags that
 * WorldContainer clears after each world load, and the last played level, where -1 means none.
 */
using System;
using Assets.Scripts.Development.api.Structs;

public static class  WorldMapProperites
{
	public const int LevelsPerWorld = 12;
	public const int MaxLevels = 144;
	
	public static bool DidLevelProgress;
	public static bool DidLevelSucceed;
	public static bool AnimateAvatar;
	public static int JustPlayedLevel;
	public static bool ShouldLoadNextLevel;
	public static bool ShouldLoadSameLevel;
	public static bool ShowPlayerStarProgress;
	public static Action OnWorldLoadedAction;
	/// <summary>
	/// A value of -1 means no level. Readers treat only values above 0 as set.
	/// </summary>
	public static int LastPlayedLevel = -1;
	public static bool JustShownInviteFriends;
	public static bool ClosedSuccsededLevel;
	public static bool WaitToShowColoredButtonUntilAvatarIsInPlace = false;
}

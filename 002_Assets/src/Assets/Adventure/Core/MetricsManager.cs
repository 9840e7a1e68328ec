/*
 * Every public method names one event and passes its fields to Track, which only writes a line to
 * the Unity log; this class sends no metrics anywhere.
 */
using UnityEngine;

// The game's analytics events (progression, retention, shop, social), written to the log as one line each.
public static class MetricsManager
{
	public static bool UseTcpLogger = false;

	public static void RetentionGameStart() { Track("retention_game_start"); }
	public static void RetentionFinishedLevel(int level) { Track("retention_finished_level", level); }
	public static void SessionEnd() { Track("session_end"); }
	public static void UserFlowStep(int level) { Track("user_flow_step", level); }
	public static void UserFlowStepFacebookConnect() { Track("user_flow_step_facebook_connect"); }
	public static void SocialConnectFacebook() { Track("social_connect_facebook"); }
	public static void ProgressionLevelStarted(int level) { Track("level_started", level); }
	public static void ProgressionLevelBuyMoves(int level) { Track("level_buy_moves", level); }
	public static void ProgressionLevelExit(int level, int stars, int seconds) { Track("level_exit", level, stars, seconds); }
	public static void ProgressionLevelFailed(int level, int seconds, bool closeToComplete, int continues) { Track("level_failed", level, seconds, closeToComplete, continues); }
	public static void ProgressionLevelComplete(int level, int stars, int seconds, int movesLeft, int continues) { Track("level_complete", level, stars, seconds, movesLeft, continues); }
	public static void ShopConfirmWindow(string itemId, bool confirmed, int cost) { Track("shop_confirm", itemId, confirmed, cost); }
	public static void CoinPackPurchased(string identifier, double price, string currency) { Track("coin_pack_purchased", identifier, price, currency); }

	private static void Track(string name, params object[] values)
	{
		// ProgressionLevelExit(12, 3, 95) logs "Metrics: level_exit 12 3 95", and an event without
		// values logs just its name with no trailing space. Values are joined through their
		// ToString, so bools print as True or False and the double price follows the current
		// culture.
		Debug.Log("Metrics: " + name + (values.Length > 0 ? " " + string.Join(" ", values) : string.Empty));
	}
}

/*
 * Read-only progress and identity of the player, plus the calls that change lives and boosts or
 * reload from the server.
 */
using System;

namespace Assets.Account
{
	// The signed-in player as the game sees it (LocalUser is the one implementation).
	public interface IUser
	{
		int CurrentLevel { get; }
		int Lives { get; }
		string Name { get; }
		string FacebookId { get; }
		TimeSpan GetTimeToNextLife();
		bool HasMaxLives();
		void AddLife(int lives = 1);
		void RemoveLife();
		int GetBoostCount(int boost);
		/// <summary>
		/// With the defaults, AddBoost(b) adds one of boost b and reports to no callback.
		/// </summary>
		void AddBoost(int boost, Action<bool> boostUpdatedCallback = null, int amount = 1);
		void RefreshBoosters(Action<bool> boostUpdatedCallback = null);
		void ConsumeBoost(int boost);
		void HaveInvitedFriends(int have);
		void HaveGottenSeed(int have);
		void NoNewFriends();
		string ABVariant();
		void RefreshFromServer();
	}
}

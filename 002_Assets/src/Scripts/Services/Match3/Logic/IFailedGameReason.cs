/*
 * A condition that can fail a game, reporting its reason and allowing play to continue.
 */
using Facebook;

public interface IFailedGameReason
{
	FailGameReason Reason { get; }
	bool HasFailed();
	void Continue();
}

/// <summary>
/// Game-level hooks for registering fail reasons and success objectives, restarting, and score.
/// </summary>
public interface ICandyBanditGame
{
	M3ObjectGenerator GetGenerator();
	void AddFailedGameReason(IFailedGameReason failedGameReason);
	void AddGameSuccessObjective(IGameSuccessObjective gameSuccessObjective);
	void RestartGame();
	int CurrentScore { get; set; }
}

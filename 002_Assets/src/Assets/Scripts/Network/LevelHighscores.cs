/// <summary>
/// Holds one level's high-score list, each entry giving a user's name, Facebook id, score, stars
/// and a fake flag.
/// </summary>
public class LevelHighscores
{
	public int LevelNumber;
	public UserLevelScore[] Scores;
}

public class UserLevelScore
{
	public string Username;
	public string FacebookId;
	public int Score;
	public int Stars;
	public bool IsFake;
}

/// <summary>
/// Kinds of boss in a match-three level: bandit, lock or tutorial.
/// </summary>
public enum BossType
{
	Bandit,
	Lock,
	Tutorial
}

/*
 * Tracks the player's remaining moves for a level and reports failure once none are left. Init
 * must run first: it reads the level's move limit, shows the moves display and subscribes to the
 * grid's NewMove event, which then takes one move per turn. Continue and UpdateMovesLeft add moves
 * gradually through a coroutine.
 */
using System.Collections;
using UnityEngine;

internal class MovesManager : MonoBehaviour, IFailedGameReason
{
	private int movesLeft;

	private static MovesManager instance;

	public static MovesManager Instance
	{
		get
		{
			// Unity's bool check also treats a destroyed component as absent, so a fresh
			// GameObject is created then too.
			if (!instance)
			{
				instance = new GameObject("MovesManager").AddComponent<MovesManager>();
			}
			return instance;
		}
	}

	public void Init()
	{
		movesLeft = Match3Grid.Instance.currentLevel.MaxMoves;
		UIIngame.Instance.UIMoves.Show();
		UIIngame.Instance.UIMoves.UpdateMovesLeft(movesLeft);
		Match3Grid.Instance.NewMove += OnNewMove;
		CandyBanditGame.Instance.AddFailedGameReason(this);
	}

	private void OnNewMove()
	{
		movesLeft--;
		UIIngame.Instance.UIMoves.UpdateMovesLeft(movesLeft);
	}

	public FailGameReason Reason => FailGameReason.OutOfMoves;

	public bool HasFailed()
	{
		if (movesLeft < 1)
		{
			return true;
		}
		return false;
	}

	public void Continue()
	{
		// This adds five moves rather than setting the count to five, so 3 moves left becomes 8.
		if (movesLeft < 5)
		{
			UpdateMovesLeft(5);
		}
	}

	public void UpdateMovesLeft(int amount)
	{
		StartCoroutine(UpdateMovesOneAtTheTime(amount));
	}

	/// <summary>
	/// Adds one move every 0.3 seconds, so HasFailed sees the partly raised count until the loop
	/// ends.
	/// </summary>
	private IEnumerator UpdateMovesOneAtTheTime(int amount)
	{
		for (int i = 0; i < amount; i++)
		{
			movesLeft++;
			UIIngame.Instance.UIMoves.UpdateMovesLeft(movesLeft);
			UnityEngine.Object.Instantiate(Resources.Load("effects/ExtraMoveBoosterUseParticles"), UIIngame.Instance.UIMoves.transform.position + new Vector3(-0.8f, 0.3f, -2f), Quaternion.identity);
			yield return new WaitForSeconds(0.3f);
		}
	}

	public int MovesLeft()
	{
		return movesLeft;
	}

	public void RemoveMove()
	{
		movesLeft--;
		UIIngame.Instance.UIMoves.UpdateMovesLeft(movesLeft);
	}
}

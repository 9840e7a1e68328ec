/*
 * A coin window runs a purchase as a coroutine for a pack, amount and cost.
 */
using System.Collections;
using UnityEngine;

public interface ICoinWindow
{
	IEnumerator Buy(CoinPackContainer container, int amount, double cost);
}

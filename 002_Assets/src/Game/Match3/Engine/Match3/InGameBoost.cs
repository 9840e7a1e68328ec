/*
 * Boost kinds usable during a game, with None as the default.
 */
using UnityEngine;

public enum IngameBoosts {
	None,
	Tap,
	ExtraMoves,
	Swap,
	Cross,
	ColorBomb,
	CherryBomb,
	TwoExtraMoves
};

/*
 * Holds the corner transforms Marshall moves between, one pair for each mood.
 */
using UnityEngine;

public class MarshallWayPoints : MonoBehaviour
{
	public Transform LeftCornerHappyMarshall;
	public Transform RightCornerHappyMarshall;
	public Transform LeftCornerSadMarshall;
	public Transform RightCornerSadMarshall;
}

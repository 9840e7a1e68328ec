/*
 * Moves one marker around a looped list of edges after Set supplies the list and creates the
 * marker as a child at z -10. Update does nothing before that. Speed is half the edge count, so
 * each edge takes 2/count seconds and a lap about two seconds; for example, 8 edges give 0.25 s
 * per edge.
 */
using UnityEngine;

public class HintEffectObject : MonoBehaviour
{
	public GameObject HintEffectPrefab;

	public float speed = 2f;

	private GameObject effectObject;

	private System.Collections.Generic.List<Vector2[]> edgeList;

	private Vector2[] currentEdge;

	private int currentIndex;

	private float dt;

	public void Set(System.Collections.Generic.List<Vector2[]> edgeList)
	{
		this.edgeList = edgeList;
		currentEdge = edgeList[0];
		effectObject = Object.Instantiate(HintEffectPrefab, new Vector3(currentEdge[0].x, currentEdge[0].y, -10f), Quaternion.identity);
		effectObject.transform.parent = base.transform;
		speed = (float)edgeList.Count / 2f;
	}

	public void Update()
	{
		if (edgeList == null || currentEdge == null)
		{
			return;
		}
		dt += Time.deltaTime;
		if (dt * speed > 1f)
		{
			currentIndex++;
			if (currentIndex >= edgeList.Count)
			{
				currentIndex = 0;
			}
			currentEdge = edgeList[currentIndex];
			dt = 0f;
		}
		effectObject.transform.position = Vector3.Lerp(new Vector3(currentEdge[0].x, currentEdge[0].y, -10f), new Vector3(currentEdge[1].x, currentEdge[1].y, -10f), dt * speed);
	}
}

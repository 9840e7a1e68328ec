/*
 * Serialized lists of texts, images, check marks and cross marks that make up one failed-level
 * objective layout.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIGameFailedObjective : MonoBehaviour
{
	public List<Text> Texts;
	
	public List<Image> Images;
	
	public List<GameObject> Checkmarks;
	
	public List<GameObject> XMarks;
}

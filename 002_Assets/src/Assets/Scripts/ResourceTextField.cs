/*
 * On Start, fills the attached TextMesh with the localized text for ResourceKey, wrapped to
 * MaxCharactersPerLine characters per line.
 */
using UnityEngine;

[RequireComponent (typeof (TextMesh))]
public class ResourceTextField : MonoBehaviour {
	public string ResourceKey;
	public int MaxCharactersPerLine = 25;

	public void Start () {
		TextMesh textField = GetComponent<TextMesh> ();

		string text = TextResource.GetString (ResourceKey);
		textField.text = TextHelper.Wrap(text, MaxCharactersPerLine);
	}
}

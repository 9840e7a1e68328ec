/*
 * Localizes a UI Text at startup by treating key, or the text entered in the editor, as a lookup
 * key, and keeps the localized template for Format.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Sweet Text", 30)]
public class SweetText : Text
{
  string _key;
  public string key = string.Empty;
  [HideInInspector]
  public string unformattedText = string.Empty;

  /// <summary>
  /// Runs only in play mode, so the editor keeps its raw text; an empty key falls back to the
  /// current text.
  /// </summary>
  protected override void Awake()
  {
    if (Application.isPlaying)
    {
      if (string.IsNullOrEmpty(key))
      {
        key = text; // set key to whatever the unity default is
      }
      SetKey(key);
    }
    base.Awake();
  }

  /// <summary>
  /// Fills the stored localized template, not the current text, so it can be called repeatedly with
  /// new arguments.
  /// </summary>
  public string Format(params string[] args)
  {
    text = string.Format(unformattedText, args);
    return text;
  }

  public void SetKey(string key)
  {
    _key = key;
    if (!string.IsNullOrEmpty(key))
    {
      unformattedText = LocalizationManager.GetString(key);
      text = unformattedText;
    }
  }
}

/*
 * Word-wraps text to lines of at most lineWidth characters, recursing on the remainder after each
 * break.
 */
using System;
using UnityEngine;

public class TextHelper
{
	public static string Wrap(string text, int lineWidth) 
	{
		if (text == null)
		    return string.Empty;
		if (text.Length <= lineWidth)
		    return text;
		// Breaks at the last space in the first lineWidth characters, else at a space just past
		// the limit, else hyphenates: width 4 turns abcdefghij into abc-, def-, ghij.
		int num = text.Substring(0, lineWidth).LastIndexOf(' ');
		if (num != -1)
			return text.Substring(0, num) + "\n" + Wrap(text.Substring(num + 1), lineWidth);
		if (text[lineWidth] == ' ')
			return text.Substring(0, lineWidth) + "\n" + Wrap(text.Substring(lineWidth + 1), lineWidth);
		return text.Substring(0, lineWidth - 1) + "-\n" + Wrap(text.Substring(lineWidth - 1), lineWidth);
	}
}

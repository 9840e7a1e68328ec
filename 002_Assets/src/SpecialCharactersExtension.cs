/*
 * Returns a copy of the string in which each character found as a key in specialCharacters becomes
 * its mapped value; all other characters are copied unchanged.
 */
using System;
using System.Collections.Generic;

public static class SpecialCharactersExtension
{
	private static Dictionary<Char,Char> specialCharacters = new Dictionary<Char, Char>();

	public static string ReplaceSpecialCharacters(this string name)
	{
		string convertedName = String.Empty;
		for(int i=0; i<name.Length; i++)
		{
			
			if(specialCharacters.ContainsKey(name[i]))
			{
				convertedName += specialCharacters[name[i]];
			}
			else
			{
				convertedName += name[i];			
			}
		}
		return convertedName;
	}
}

// Stand-in for Unity's plain enums (key codes, languages, reachability, log types, texture formats, ...).
namespace UnityEngine
{
	/// <summary>
	/// Unity's KeyCode has many more members; only these few exist here, each with Unity's value.
	/// </summary>
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, LeftShift = 304 }
	public enum Space { World, Self }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}

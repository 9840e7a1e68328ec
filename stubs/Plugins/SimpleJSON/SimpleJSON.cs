// Stand-in for the SimpleJSON namespace: the game only names it in using lines and calls nothing in it.
namespace SimpleJSON
{
	internal static class Marker { }
}

// Stand-in for the InfinityCode namespace, which the game names only in using lines.
namespace InfinityCode
{
	internal static class Marker
	{
	}
}

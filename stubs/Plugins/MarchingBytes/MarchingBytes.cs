// Stand-in for the MarchingBytes object pool namespace: the game only names it in using lines and calls nothing in it.
namespace MarchingBytes
{
	internal static class Marker { }
}

// Debug switch of the world map: replay the level-progress feedback (WorldAvatar) once.
public class WorldMapDebug
{
	public static readonly WorldMapDebug Instance = new WorldMapDebug();

	public bool FeedbackDebug;
}

/// <summary>
/// Fills a grid using a generator and returns a bool.
/// </summary>
public interface IM3GridFiller
{
	bool Fill(Match3Grid match3Grid, M3ObjectGenerator generator);
}

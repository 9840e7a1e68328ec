/// <summary>
/// Directions in which a colour gradient can run.
/// </summary>
public enum GradientDir
{
	Vertical,
	Horizontal,
	DiagonalLeftToRight,
	DiagonalRightToLeft
};

/// <summary>
/// What kind of special object a grid object is (level files name collect targets by its number).
/// </summary>
public enum SpecialObjectType
{
	NONE,
	HORIZONTAL,
	VERTICAL,
	EXPLODING,
	INCREASESCORE,
	ColorBomb,
	Toffee,
	Indestructible,
}

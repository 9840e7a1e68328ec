/// <summary>
/// One collect goal: a colour when IsColor, otherwise a special object, with its amount.
/// </summary>
public class CollectObjectInfo
{
    public bool IsColor;
    public M3Color Color;
    public int ToCollect;
    public SpecialObjectType SpecialObjectType;
}

/// <summary>
/// Four size choices for a self-ad placement, with values 0 to 3 in declared order.
/// </summary>
public enum SelfAdPlacementSize
{
    SIZE_CARD,
    SIZE_ITEM,
    SIZE_LANSCAPE,
    SIZE_PORTRAIT
}

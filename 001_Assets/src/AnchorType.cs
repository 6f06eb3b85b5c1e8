/// <summary>
/// Four side names, Left, Right, Bottom and Top, numbered 0 to 3 in that order.
/// </summary>
public enum AnchorType
{
    Left,
    Right,
    Bottom,
    Top
}

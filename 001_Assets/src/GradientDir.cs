/// <summary>
/// Four gradient directions: vertical, horizontal and two diagonals.
/// </summary>
public enum GradientDir
{
    Vertical,
    Horizontal,
    DiagonalLeftToRight,
    DiagonalRightToLeft
}

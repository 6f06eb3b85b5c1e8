/// <summary>
/// Tween modes: Manual, the default, then From and To.
/// </summary>
public enum TweenMethod
{
    Manual,
    From,
    To
}

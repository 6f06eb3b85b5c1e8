/// <summary>
/// Gradient scope, either Global or Local, with Global as the default.
/// </summary>
public enum GradientMode
{
    Global,
    Local
}

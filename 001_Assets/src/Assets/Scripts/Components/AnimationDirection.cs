namespace Assets.Scripts.Components
{
    /// <summary>
    /// The side a screen leaves by.
    /// </summary>
    public enum AnimationDirection
    {
        OnLeft,
        OnRight
    }
}

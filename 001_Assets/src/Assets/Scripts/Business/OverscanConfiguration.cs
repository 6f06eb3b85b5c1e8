namespace Assets.Scripts.Business
{
    /// <summary>
    /// Overscan margins set by the user, in pixels.
    /// </summary>
    public class OverscanConfiguration
    {
        public float Bottom { get; set; }
    }
}

namespace Assets.Scripts.Business
{
    /// <summary>
    /// An episode proposed when a TV show is identified again.
    /// </summary>
    public class RescrapEpisodeEntity
    {
    }
}

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Holder kept by the root controller for the audio codec ripping of NAS media.
    /// </summary>
    public class RipAudioCodecNasHelper
    {
    }
}

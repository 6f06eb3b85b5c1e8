/*
 * Playback reply whose single ErrorCode field defaults to None.
 */
namespace Assets.Scripts.API
{
    public class StartVideoResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

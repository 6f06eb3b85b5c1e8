/*
 * Reply with a playing flag and an ErrorCode; when unset, these default to false and None.
 */
namespace Assets.Scripts.API
{
    public class IsPlayingResult
    {
        public bool IsPlaying { get; set; }
        public ErrorCode ErrorCode { get; set; }
    }
}

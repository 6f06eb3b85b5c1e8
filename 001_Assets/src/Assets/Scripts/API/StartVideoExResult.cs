/*
 * Reply to the extended playback request, holding just an ErrorCode.
 */
namespace Assets.Scripts.API
{
    public class StartVideoExResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

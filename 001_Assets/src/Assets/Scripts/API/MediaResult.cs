/*
 * Reply pairing an ErrorCode with the requested Media details.
 */
namespace Assets.Scripts.API
{
    public class MediaResult
    {
        public ErrorCode ErrorCode { get; set; }
        public Media Media { get; set; }
    }
}

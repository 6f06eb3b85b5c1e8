/*
 * Reply pairing a Media object with an ErrorCode status value.
 */
namespace Assets.Scripts.API
{
    public class LastMediaResult
    {
        public Media Media { get; set; }
        public ErrorCode ErrorCode { get; set; }
    }
}

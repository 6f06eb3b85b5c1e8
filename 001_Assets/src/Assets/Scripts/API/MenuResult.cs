/*
 * Reply pairing an ErrorCode with the returned Menu object.
 */
namespace Assets.Scripts.API
{
    public class MenuResult
    {
        public ErrorCode ErrorCode { get; set; }
        public Menu Menu { get; set; }
    }
}

/*
 * Reply holding only an ErrorCode, where None, zero, is the default.
 */
namespace Assets.Scripts.API
{
    public class CheckRenvetecServiceResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

/*
 * Service-start reply; an unset ErrorCode reads as None, value zero.
 */
namespace Assets.Scripts.API
{
    public class StartRenvetecServiceResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

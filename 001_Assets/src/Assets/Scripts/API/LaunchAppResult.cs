/*
 * Launch reply whose only field is an ErrorCode status value.
 */
namespace Assets.Scripts.API
{
    public class LaunchAppResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

/*
 * Server-status reply whose only field is an ErrorCode value.
 */
namespace Assets.Scripts.API
{
    public class IsAliveResult 
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

/*
 * Carries only the error code that a press action reports back.
 */
namespace Assets.Scripts.API
{
    public class PressResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

/*
 * Carries an ErrorCode, an animated background id, and its last modification time in ticks.
 */
namespace Renvetec.Api.Common.Results
{
    public class GetAnimatedBackgroundInfoResult
    {
        public ErrorCode ErrorCode { get; set; }

        public string AnimatedBackgroundId { get; set; }

        public long LastModificationTicks { get; set; }
    }
}

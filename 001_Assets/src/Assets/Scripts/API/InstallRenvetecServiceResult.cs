/*
 * Install reply whose single field is an ErrorCode status value.
 */
namespace Assets.Scripts.API
{
    public class InstallRenvetecServiceResult
    {
        public ErrorCode ErrorCode { get; set; }
    }
}

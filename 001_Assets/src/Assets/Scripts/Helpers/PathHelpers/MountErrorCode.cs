namespace Assets.Scripts.Helpers.PathHelpers
{
    /// <summary>
    /// Failed is the default, so a mount that never reported back counts as failed.
    /// </summary>
    public enum MountErrorCode
    {
        Failed = 0,
        Mounted = 1
    }
}

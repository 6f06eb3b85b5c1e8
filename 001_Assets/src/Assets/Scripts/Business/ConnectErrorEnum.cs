namespace Assets.Scripts.Business
{
    /// <summary>
    /// Outcome of a sign-in step. Anything but None stops the sign-in.
    /// </summary>
    public enum ConnectErrorEnum
    {
        None,
        Failed
    }
}

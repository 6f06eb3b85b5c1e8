/*
 * Status codes for API replies; None is zero and the rest count up from one.
 */
namespace Assets.Scripts.API
{
    public enum ErrorCode
    {
        None = 0,
        Failed,
        Exist,
        NotInstalled,
        NotRunning,
        Running,
        FailToStart,
        BadApiKey,
        NotLogged,
        OperationCanceled,
    }
}

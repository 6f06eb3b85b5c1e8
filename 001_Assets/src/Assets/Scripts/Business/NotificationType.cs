/*
 * Notification severity levels, from Information at zero to Error.
 */
namespace Assets.Scripts.Business
{
    public enum NotificationType
    {
        Information,
        Warning,
        Error
    }
}

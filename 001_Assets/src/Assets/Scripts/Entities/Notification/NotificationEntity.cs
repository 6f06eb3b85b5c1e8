namespace Assets.Scripts.Entities.Notification
{
    /// <summary>
    /// A message of the notification centre.
    /// </summary>
    public class NotificationEntity
    {
    }
}

using Assets.Scripts.Business;

namespace Assets.Scripts.Components.ScrollList
{
    /// <summary>
    /// List view of notification entries.
    /// </summary>
    public class ScrollListNotificationsCenter : ScrollListComponent<NotificationEntity, NotificationsCenterComponent>
    {
    }
}

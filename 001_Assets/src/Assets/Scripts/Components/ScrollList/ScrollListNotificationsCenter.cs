/*
 * Concrete scroll list of NotificationEntity items for NotificationsCenterComponent, with no added
 * members.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Entities.Notification;

namespace Assets.Scripts.Components.ScrollList
{
    public class ScrollListNotificationsCenter : ScrollListComponent<NotificationEntity, NotificationsCenterComponent>
    {
    }
}

/*
 * Passes past notifications to a scroll list, finding the list among the children when none was
 * assigned.
 */
using System.Collections.Generic;
using Assets.Scripts.Components.ScrollList;
using Assets.Scripts.Entities.Notification;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The notifications center: the list of past notifications.
    /// </summary>
    public class NotificationsCenterComponent : MonoBehaviour
    {
        [SerializeField] private ScrollListNotificationsCenter _list;

        public void Show(IList<NotificationEntity> notifications)
        {
            if (_list == null)
                _list = GetComponentInChildren<ScrollListNotificationsCenter>();
            // The list's content is replaced with the given notifications.
            _list.SetModels(notifications);
        }
    }
}

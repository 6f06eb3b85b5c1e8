/*
 * Holds one collection's stored state: long-valued dates, including the last sync, plus its id, a
 * migration version, a subtitle language and its notifications, all settable.
 */
using System.Collections.Generic;
using Assets.Scripts.Entities.Notification;

namespace Assets.Scripts.Entities.User
{
    public class CollectionDate
    {
        public long Date { get; set; }
        public long DateLastSynchro { get; set; }
        public long DateLastUpdateMediaScasErrorCount { get; set; }
        public string CollectionId { get; set; }
        public int MigrationVersion { get; set; }
        public string SubtitleLanguage { get; set; }
        public List<NotificationEntity> Notifications { get; set; }
    }
}

// Part of the media server stand-in: a run points a media of the collection somewhere else (its
// file on this machine, for instance) or changes a tile before the application reads it.
using System;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class Server
    {
        /// <summary>Sets one field of the media with that id (until Reload).</summary>
        public void SetMediaField(Guid id, string field, object value)
        {
            _api.State.Read(s =>
            {
                s.FindMedia(id)[field] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                return 0;
            });
        }

        /// <summary>Sets one field of every tile with that id (until Reload).</summary>
        public void SetButtonField(Guid id, string field, object value)
        {
            _api.State.Read(s =>
            {
                foreach (var button in s.FindButtons(id))
                    button[field] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                return 0;
            });
        }
    }
}

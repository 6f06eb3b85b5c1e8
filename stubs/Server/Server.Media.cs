// Part of the media server stand-in: a run points a media of the collection somewhere else (its
// file on this machine, for instance), adds a tile to a menu or changes its buttons, before the application reads it.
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

        /// <summary>Adds the button (its JSON) last in the menu with that id (until Reload).</summary>
        public void AddButton(Guid menuId, string button)
        {
            _api.State.Read(s =>
            {
                State.ButtonsArray(s.FindMenu(menuId)).Add(JObject.Parse(button));
                return 0;
            });
        }

        /// <summary>Sets one field of the buttons with that id (until Reload).</summary>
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

// Part of the media server stand-in: the edit-media function of the menu bar (MenuBarClient).
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    internal partial class Api
    {
        /// <summary>Sets the values sent (those not null) on the media and its buttons.</summary>
        private JObject EditMedia(JObject request)
        {
            var id = GuidOf(request, "Id");
            var media = State.FindMedia(id);
            var buttons = State.FindButtons(id);
            if (media == null)
                return Result(InvalidParameters);
            foreach (var name in new[] { "Duration", "Rating100", "Aired", "AdditionalItem" })
            {
                var value = request[name];
                if (value == null || value.Type == JTokenType.Null)
                    continue;
                if (name != "Duration")
                    media[name] = value.DeepClone();
                if (name != "Aired")
                    foreach (var button in buttons)
                        button[name] = value.DeepClone();
            }
            return Result(None);
        }
    }
}

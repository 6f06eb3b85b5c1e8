// Part of the web hosts stand-in: a run sets the versions the update host publishes for an
// application before the application asks for them.
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class Server
    {
        /// <summary>The update host publishes these versions, on the stable channel (until Reload).</summary>
        public void SetVersions(string application, params string[] versions)
        {
            var list = new JArray();
            foreach (var version in versions)
                list.Add(new JObject { ["Version"] = version, ["Channel"] = 0 });
            _api.State.Read(s => s.Versions[application] = list);
        }
    }
}

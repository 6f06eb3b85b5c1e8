// Part of the media server stand-in: reading the data folder again, so a run that changed the
// collection leaves the next one the collection it started with.
namespace ServerStandIn
{
    public partial class Server
    {
        /// <summary>Forgets every change the requests made and reads the data folder (or another one) again.</summary>
        public void Reload(string dataFolder = null)
        {
            var state = new State(dataFolder ?? _api.State.DataFolder);
            _api = new Api(state);
            _hosts = new WebHosts(state);
        }
    }
}

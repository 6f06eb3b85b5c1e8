// Stand-in for the media server, the cloud API and the plain web hosts: the collection and
// accounts read from the data folder, changed in memory by the requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    internal class State
    {
        private readonly object _lock = new object();

        public State(string dataFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Settings = ReadObject("settings.json");
            Menus = (JArray)ReadToken("menus.json", "[]");
            Media = (JArray)ReadToken("media.json", "[]");
            CollectionStats = ReadObject("collection-stats.json");
            Browse = ReadObject("browse.json");
            Cloud = ReadObject("cloud.json");
            Versions = ReadObject("versions.json");
            Changelog = ReadObject("changelog.json");
        }

        public string DataFolder { get; }

        public JObject Settings { get; }

        /// <summary>The first menu is the main menu (asked for with an empty id).</summary>
        public JArray Menus { get; }

        public JArray Media { get; }

        public JObject CollectionStats { get; }

        public JObject Browse { get; }

        public JObject Cloud { get; }

        public JObject Versions { get; }

        public JObject Changelog { get; }

        /// <summary>When each scan started ends: a running scan is a task of the server.</summary>
        public List<DateTime> ScanEnds { get; } = new List<DateTime>();

        /// <summary>Failed tries per login, validation code or token activation.</summary>
        public Dictionary<string, int> Failures { get; } = new Dictionary<string, int>();

        public T Read<T>(Func<State, T> read)
        {
            lock (_lock)
                return read(this);
        }

        public string FilePath(params string[] parts)
        {
            return Path.Combine(new[] { DataFolder }.Concat(parts).ToArray());
        }

        public JObject FindMedia(Guid id)
        {
            return Media.OfType<JObject>().FirstOrDefault(k => IdOf(k) == id);
        }

        public JObject FindMenu(Guid id)
        {
            if (id == Guid.Empty)
                return Menus.OfType<JObject>().FirstOrDefault();
            return Menus.OfType<JObject>().FirstOrDefault(k => IdOf(k) == id);
        }

        public IEnumerable<JObject> FindButtons(Guid id)
        {
            return AllButtons().Where(k => IdOf(k) == id).ToList();
        }

        /// <summary>The menu whose buttons hold a button of that id.</summary>
        public JObject FindParentMenu(Guid buttonId)
        {
            return Menus.OfType<JObject>().FirstOrDefault(m => ButtonsOf(m).Any(b => IdOf(b) == buttonId));
        }

        public IEnumerable<JObject> AllButtons()
        {
            return Menus.OfType<JObject>().SelectMany(ButtonsOf);
        }

        public static JArray ButtonsArray(JObject menu)
        {
            var buttons = menu["Buttons"] as JArray;
            if (buttons == null)
                menu["Buttons"] = buttons = new JArray();
            return buttons;
        }

        public static IEnumerable<JObject> ButtonsOf(JObject menu)
        {
            return ButtonsArray(menu).OfType<JObject>();
        }

        public static Guid IdOf(JToken token)
        {
            Guid id;
            return token != null && Guid.TryParse((string)token["Id"], out id) ? id : Guid.Empty;
        }

        private JObject ReadObject(string name)
        {
            return (JObject)ReadToken(name, "{}");
        }

        private JToken ReadToken(string name, string empty)
        {
            var path = FilePath(name);
            return JToken.Parse(File.Exists(path) ? File.ReadAllText(path) : empty);
        }
    }
}

// Stand-in for the media server, the cloud API and the plain web hosts: the functions of
// /api/1.2/ that the clients call (RenvetecClient, MenuBarClient,
// RenvetecCloudClient, RenvetecRemoteControlClient). The licence functions always refuse.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    internal partial class Api
    {
        // Renvetec.Api.Common.ErrorCode values.
        private const int None = 0, Failed = 1, InvalidParameters = 4, InvalidLogin = 7, TooMuchTry = 9,
            ValidationCodeRequired = 10, AccountAlreadyExists = 11, AlreadyPendingConfirmation = 12,
            TokenNotFound = 13, TokenAlreadyActivated = 15, TokenCannotBeUsed = 16;

        // ButtonType and MediaType values.
        private const int ButtonMovie = 1, ButtonTvShow = 2, ButtonEpisode = 4, ButtonCustomGroup = 5, ButtonSearchPerson = 16;
        private const int MediaMovie = 0, MediaEpisode = 1;

        private const int MenuCodeSearch = 4;

        private const int ScanSecondsPerMedia = 5;

        private static readonly long AnimatedBackgroundTicks = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

        private readonly Dictionary<string, Func<JObject, JObject>> _functions;

        public Api(State state)
        {
            State = state;
            _functions = new Dictionary<string, Func<JObject, JObject>>(StringComparer.OrdinalIgnoreCase)
            {
                // Media server (RenvetecClient).
                { "Menu", Menu },
                { "GetState", r => Result(None, "Date", DateTime.UtcNow.Ticks, "TaskCount", State.ScanEnds.Count(k => k > DateTime.UtcNow)) },
                { "GetSettings", r => Result(None, "Settings", State.Settings.DeepClone()) },
                { "GetCollectionStats", CollectionStats },
                { "ShareFolder", ShareFolder },
                { "SetTechnicalInfo", SetTechnicalInfo },
                { "ForceTechnicalInfo", SetTechnicalInfo },
                { "GetTrueMediaInfo", GetTrueMediaInfo },
                { "GetAnimatedBackgroundInfo", GetAnimatedBackgroundInfo },
                { "GetAnimatedBackground", GetAnimatedBackground },
                { "GetFolder", r => Listed("Folders", (string)r["Path"] ?? string.Empty, "Folders") },
                { "GetMedia", GetMedia },
                { "SetSeenState", SetSeenState },
                { "Search", Search },
                { "StartScan", StartScan },
                // Media server, menu bar actions (MenuBarClient).
                { "DeleteMedia", DeleteMedia },
                { "DeleteGroup", DeleteGroup },
                { "DeleteFromGroup", DeleteFromGroup },
                { "GroupItem", GroupItem },
                { "RenameGroup", RenameGroup },
                { "SetThisAsGroupPicture", SetThisAsGroupPicture },
                { "SetPictureFromSaga", SetPictureFromSaga },
                { "DeletePersonalSoundtrack", DeletePersonalSoundtrack },
                { "DisableModule", DisableModule },
                { "DeleteFromNextModule", DeleteFromNextModule },
                { "SelectShowcasedModule", SelectShowcasedModule },
                { "EditMedia", EditMedia },
                { "Rescrap", Rescrap },
                { "GetPictures", GetPictures },
                { "SetPicture", SetPicture },
                { "DownloadSubtitles", DownloadSubtitles },
                { "EditCategoryLinks", EditCategoryLinks },
                { "EditCategory", EditCategory },
                // Player remote control (RenvetecRemoteControlClient).
                { "Press", r => Result(None) },
                // Cloud (RenvetecCloudClient).
                { "IsAlive", r => Result(None) },
                { "Auth", Auth },
                { "ValidationCode", ValidationCode },
                { "CreateAccount", CreateAccount },
                { "GetDeviceLicence", GetDeviceLicence },
                { "ActivateToken", ActivateToken },
                { "ContactSupport", r => Result(None) },
                { "SaveDatabaseInCloud", r => Result(None) },
                { "Share", r => Result(((string)r["Email"] ?? string.Empty).Contains("@") ? None : InvalidParameters) },
            };
        }

        public State State { get; }

        /// <summary>Null for a function the clients do not call.</summary>
        public JObject Answer(string function, JObject request)
        {
            Func<JObject, JObject> answer;
            if (!_functions.TryGetValue(function, out answer))
                return null;
            return State.Read(s => answer(request));
        }

        private static JObject Result(int errorCode, params object[] values)
        {
            var result = new JObject { ["ErrorCode"] = errorCode };
            for (var i = 0; i + 1 < values.Length; i += 2)
                result[(string)values[i]] = values[i + 1] == null ? JValue.CreateNull() : JToken.FromObject(values[i + 1]);
            return result;
        }

        private static Guid GuidOf(JObject request, string name)
        {
            Guid id;
            return Guid.TryParse((string)request[name], out id) ? id : Guid.Empty;
        }

        // ---- Media server ----

        private JObject Menu(JObject request)
        {
            var menu = State.FindMenu(GuidOf(request, "Id"));
            if (menu == null)
                return Result(InvalidParameters);
            var copy = (JObject)menu.DeepClone();
            foreach (var button in State.ButtonsOf(copy).Where(b => (bool?)b["Disabled"] == true).ToList())
                button.Remove();
            if ((bool?)request["IsParentalControlActive"] == true)
            {
                foreach (var button in State.ButtonsOf(copy).ToList())
                {
                    var media = State.FindMedia(State.IdOf(button));
                    if (media != null && (bool?)media["AllowedForChildren"] != true)
                        button.Remove();
                }
            }
            return Result(None, "Menu", copy);
        }

        /// <summary>A scan is a task of the server for ScanSecondsPerMedia a media of the collection.</summary>
        private JObject StartScan(JObject request)
        {
            State.ScanEnds.Add(DateTime.UtcNow.AddSeconds(ScanSecondsPerMedia * Math.Max(1, State.Media.Count)));
            return Result(None);
        }

        private JObject CollectionStats(JObject request)
        {
            var media = State.Media.OfType<JObject>().ToList();
            var episodes = media.Where(k => (int?)k["Type"] == MediaEpisode).ToList();
            var result = Result(None,
                "MovieCount", media.Count(k => (int?)k["Type"] == MediaMovie),
                "TvShowsCount", episodes.Select(k => (string)k["TvShowName"]).Distinct().Count(),
                "SeasonsCount", episodes.Select(k => (string)k["TvShowName"] + "/" + (int?)k["Season"]).Distinct().Count(),
                "EpisodesCount", episodes.Count);
            foreach (var property in State.CollectionStats.Properties())
                result[property.Name] = property.Value.DeepClone();
            return result;
        }

        private JObject ShareFolder(JObject request)
        {
            var folder = request["Folder"] as JObject;
            if (folder == null || string.IsNullOrEmpty((string)folder["Path"]))
                return Result(InvalidParameters);
            var name = (string)folder["VolumeLabel"];
            if (string.IsNullOrEmpty(name))
                name = Path.GetFileName(((string)folder["Path"]).TrimEnd('/'));
            return Result(None, "UncPath", "\\\\127.0.0.1\\" + name, "Host", "127.0.0.1");
        }

        /// <summary>Keeps the technical info a scan sent, which is also what GetTrueMediaInfo answers.</summary>
        private JObject SetTechnicalInfo(JObject request)
        {
            var media = State.FindMedia(GuidOf(request, "MediaId"));
            var info = request["TechnicalInfo"] as JObject;
            if (media == null || info == null)
                return Result(InvalidParameters);
            media["TechnicalInfo"] = info.DeepClone();
            media["TrueTechnicalInfo"] = info.DeepClone();
            foreach (var button in State.FindButtons(State.IdOf(media)))
            {
                button["Container"] = info["Container"]?.DeepClone();
                button["VideoDefinition"] = info["VideoDefinition"]?.DeepClone();
            }
            return Result(None, "TechnicalInfo", info.DeepClone());
        }

        private JObject GetTrueMediaInfo(JObject request)
        {
            var media = State.FindMedia(GuidOf(request, "MediaId"));
            if (media == null)
                return Result(InvalidParameters);
            // Only what a scan sent: the catalogue's TechnicalInfo is no media info of the file.
            var info = media["TrueTechnicalInfo"] as JObject;
            return Result(None, "TechnicalInfo", info?.DeepClone());
        }

        private JObject GetAnimatedBackgroundInfo(JObject request)
        {
            var button = State.FindButtons(GuidOf(request, "ButtonId")).FirstOrDefault();
            var id = button == null ? null : (string)button["AnimatedBackgroundId"];
            if (button == null || (bool?)button["IsAnimatedBackgroundEnabled"] != true || string.IsNullOrEmpty(id))
                return Result(Failed);
            return Result(None, "AnimatedBackgroundId", id, "LastModificationTicks", AnimatedBackgroundTicks);
        }

        private JObject GetAnimatedBackground(JObject request)
        {
            var id = (string)request["AnimatedBackgroundId"] ?? string.Empty;
            var path = State.FilePath("animated-backgrounds", Path.GetFileName(id) + ".mp4");
            if (id.Length == 0 || !File.Exists(path))
                return Result(Failed);
            return Result(None, "BytesInBase64", Convert.ToBase64String(File.ReadAllBytes(path)));
        }

        /// <summary>An entry of browse.json's group (Folders) for that key.</summary>
        private JObject Listed(string group, string key, string resultName)
        {
            var list = State.Browse[group]?[key] as JArray;
            if (list == null)
                return Result(Failed);
            return Result(None, resultName, list.DeepClone());
        }

        private JObject GetMedia(JObject request)
        {
            var media = State.FindMedia(GuidOf(request, "Id"));
            return media == null ? Result(InvalidParameters) : Result(None, "Media", media.DeepClone());
        }

        /// <summary>On a media, or on a show or season (every media under it).</summary>
        private JObject SetSeenState(JObject request)
        {
            var id = GuidOf(request, "Id");
            var seenState = (int?)request["SeenState"] ?? 0;
            var ids = new HashSet<Guid>();
            CollectUnder(id, ids);
            if (ids.Count == 0)
                return Result(InvalidParameters);
            foreach (var each in ids)
            {
                var media = State.FindMedia(each);
                if (media != null)
                    media["SeenState"] = seenState;
                foreach (var button in State.FindButtons(each))
                    button["SeenState"] = seenState;
            }
            return Result(None);
        }

        private void CollectUnder(Guid id, HashSet<Guid> ids)
        {
            if (!State.FindButtons(id).Any() && State.FindMedia(id) == null)
                return;
            if (!ids.Add(id))
                return;
            var menu = State.FindMenu(id);
            if (menu != null && id != Guid.Empty)
                foreach (var button in State.ButtonsOf(menu))
                    CollectUnder(State.IdOf(button), ids);
        }

        /// <summary>A menu of code search: the media, shows and people whose names hold the text.</summary>
        private JObject Search(JObject request)
        {
            // Always five buttons, one a kind, in the order SearchRootComponent shows them: the first
            // title (movie), show, episode, actor and director found; an empty Id where none is.
            var text = ((string)request["Text"] ?? string.Empty).Trim();
            Func<string, bool> matches = s => text.Length > 0 && s != null && s.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
            var media = State.Media.OfType<JObject>().ToList();
            Func<int, JObject, JObject> slot = (type, item) => item == null
                ? new JObject { ["Id"] = Guid.Empty.ToString(), ["Type"] = type, ["Text"] = string.Empty }
                : (State.FindButtons(State.IdOf(item)).FirstOrDefault()?.DeepClone() as JObject ?? new JObject
                {
                    ["Id"] = item["Id"], ["Text"] = item["Title"], ["Icon"] = item["Poster"], ["Type"] = type,
                });
            Func<string, int, JObject> person = (field, type) =>
            {
                var name = media.SelectMany(k => k[field] as JArray ?? new JArray()).Select(k => (string)k).FirstOrDefault(matches);
                return name == null ? slot(type, null) : new JObject { ["Id"] = Guid.NewGuid().ToString(), ["Type"] = type, ["Text"] = name };
            };
            var show = media.Select(k => (string)k["TvShowName"]).FirstOrDefault(matches);
            var showButton = show == null ? null : State.AllButtons().FirstOrDefault(b => (int?)b["Type"] == ButtonTvShow && (string)b["Text"] == show);
            var buttons = new JArray
            {
                slot(ButtonMovie, media.FirstOrDefault(k => (int?)k["Type"] == MediaMovie && matches((string)k["Title"]))),
                showButton != null ? showButton.DeepClone() : slot(ButtonTvShow, null),
                slot(ButtonEpisode, media.FirstOrDefault(k => (int?)k["Type"] == MediaEpisode && matches((string)k["Title"]))),
                person("Actors", ButtonSearchPerson),
                person("Directors", ButtonSearchPerson),
            };
            var menu = new JObject { ["Id"] = Guid.NewGuid().ToString(), ["Code"] = MenuCodeSearch, ["Buttons"] = buttons };
            return Result(None, "Menu", menu);
        }

        // ---- Menu bar actions ----

        private JObject DeleteMedia(JObject request)
        {
            var id = GuidOf(request, "Id");
            var media = State.FindMedia(id);
            if (media == null)
                return Result(InvalidParameters);
            media.Remove();
            foreach (var button in State.FindButtons(id))
                button.Remove();
            return Result(None);
        }

        /// <summary>The group's items go back to the menu that held the group.</summary>
        private JObject DeleteGroup(JObject request)
        {
            var id = GuidOf(request, "Id");
            var group = State.FindMenu(id);
            var parent = State.FindParentMenu(id);
            var groupButton = parent == null ? null : State.ButtonsOf(parent).First(b => State.IdOf(b) == id);
            if (group == null || id == Guid.Empty || groupButton == null || (int?)groupButton["Type"] != ButtonCustomGroup)
                return Result(InvalidParameters);
            var parentButtons = State.ButtonsArray(parent);
            foreach (var button in State.ButtonsOf(group).ToList())
            {
                button.Remove();
                parentButtons.Add(button);
            }
            groupButton.Remove();
            group.Remove();
            return Result(None);
        }

        private JObject DeleteFromGroup(JObject request)
        {
            var id = GuidOf(request, "Id");
            var group = GroupHolding(id);
            var outer = group == null ? null : State.FindParentMenu(State.IdOf(group));
            if (group == null || outer == null)
                return Result(InvalidParameters);
            var button = State.ButtonsOf(group).First(b => State.IdOf(b) == id);
            button.Remove();
            State.ButtonsArray(outer).Add(button);
            return Result(None);
        }

        /// <summary>Moves the item into the group of that name beside it, made when missing.</summary>
        private JObject GroupItem(JObject request)
        {
            var id = GuidOf(request, "Id");
            var name = (string)request["GroupName"];
            var parent = State.FindParentMenu(id);
            if (parent == null || string.IsNullOrWhiteSpace(name))
                return Result(InvalidParameters);
            var groupButton = State.ButtonsOf(parent).FirstOrDefault(b => (int?)b["Type"] == ButtonCustomGroup && (string)b["Text"] == name);
            JObject group;
            if (groupButton == null)
            {
                var groupId = Guid.NewGuid().ToString();
                group = new JObject { ["Id"] = groupId, ["Code"] = parent["Code"]?.DeepClone(), ["Buttons"] = new JArray() };
                State.Menus.Add(group);
                State.ButtonsArray(parent).Add(new JObject { ["Id"] = groupId, ["Type"] = ButtonCustomGroup, ["Text"] = name });
            }
            else
            {
                group = State.FindMenu(State.IdOf(groupButton));
            }
            var button = State.ButtonsOf(parent).First(b => State.IdOf(b) == id);
            button.Remove();
            State.ButtonsArray(group).Add(button);
            return Result(None);
        }

        private JObject RenameGroup(JObject request)
        {
            var buttons = State.FindButtons(GuidOf(request, "Id")).Where(b => (int?)b["Type"] == ButtonCustomGroup).ToList();
            if (buttons.Count == 0 || string.IsNullOrWhiteSpace((string)request["Name"]))
                return Result(InvalidParameters);
            foreach (var button in buttons)
                button["Text"] = (string)request["Name"];
            return Result(None);
        }

        private JObject SetThisAsGroupPicture(JObject request)
        {
            var id = GuidOf(request, "Id");
            var group = GroupHolding(id);
            if (group == null)
                return Result(InvalidParameters);
            var icon = State.ButtonsOf(group).First(b => State.IdOf(b) == id)["Icon"]?.DeepClone();
            foreach (var groupButton in State.FindButtons(State.IdOf(group)))
                groupButton["Icon"] = icon;
            return Result(None);
        }

        /// <summary>Identified again from its file: the title is the file's name.</summary>
        private JObject Rescrap(JObject request)
        {
            var id = GuidOf(request, "Id");
            var media = State.FindMedia(id);
            if (media == null || string.IsNullOrEmpty((string)media["Path"]))
                return Result(InvalidParameters);
            var title = Path.GetFileNameWithoutExtension((string)media["Path"]);
            media["Title"] = title;
            foreach (var button in State.FindButtons(id))
                button["Text"] = title;
            return Result(None);
        }

        /// <summary>The pictures held for the media: its poster and background.</summary>
        private JObject GetPictures(JObject request)
        {
            var media = State.FindMedia(GuidOf(request, "Id"));
            if (media == null)
                return Result(InvalidParameters);
            return Result(None, "Pictures", new[] { (string)media["Poster"], (string)media["Background"] }.Where(k => !string.IsNullOrEmpty(k)).Distinct().ToArray());
        }

        private JObject SetPicture(JObject request)
        {
            var id = GuidOf(request, "Id");
            var media = State.FindMedia(id);
            var picture = (string)request["Picture"];
            if (media == null || string.IsNullOrEmpty(picture))
                return Result(InvalidParameters);
            media["Poster"] = picture;
            foreach (var button in State.FindButtons(id))
                button["Icon"] = picture;
            return Result(None);
        }

        /// <summary>Keeps the hash of the file whose subtitles were downloaded.</summary>
        private JObject DownloadSubtitles(JObject request)
        {
            var media = State.FindMedia(GuidOf(request, "Id"));
            if (media == null || string.IsNullOrEmpty((string)request["Hash"]))
                return Result(InvalidParameters);
            media["SubtitlesHash"] = (string)request["Hash"];
            return Result(None);
        }

        private JObject EditCategoryLinks(JObject request)
        {
            var media = State.FindMedia(GuidOf(request, "Id"));
            if (media == null || !(request["Categories"] is JArray))
                return Result(InvalidParameters);
            media["Categories"] = request["Categories"].DeepClone();
            return Result(None);
        }

        private JObject EditCategory(JObject request)
        {
            var buttons = State.FindButtons(GuidOf(request, "Id")).ToList();
            if (buttons.Count == 0 || string.IsNullOrWhiteSpace((string)request["Name"]))
                return Result(InvalidParameters);
            foreach (var button in buttons)
                button["Text"] = (string)request["Name"];
            return Result(None);
        }

        /// <summary>The item takes the picture of the group (saga) that holds it.</summary>
        private JObject SetPictureFromSaga(JObject request)
        {
            var id = GuidOf(request, "Id");
            var group = GroupHolding(id);
            if (group == null)
                return Result(InvalidParameters);
            var icon = State.FindButtons(State.IdOf(group)).First()["Icon"]?.DeepClone();
            foreach (var button in State.FindButtons(id))
                button["Icon"] = icon;
            return Result(None);
        }

        /// <summary>The modules: the menus that the first menu's buttons open.</summary>
        private List<JObject> ModuleButtons(Guid id)
        {
            return State.ButtonsOf(State.FindMenu(Guid.Empty)).Where(b => id == Guid.Empty || State.IdOf(b) == id).ToList();
        }

        /// <summary>A disabled module is left out of the menu's next read.</summary>
        private JObject DisableModule(JObject request)
        {
            var buttons = ModuleButtons(GuidOf(request, "Id"));
            if (GuidOf(request, "Id") == Guid.Empty || buttons.Count == 0)
                return Result(InvalidParameters);
            buttons[0]["Disabled"] = true;
            return Result(None);
        }

        /// <summary>The showcased module goes first.</summary>
        private JObject SelectShowcasedModule(JObject request)
        {
            var buttons = ModuleButtons(GuidOf(request, "Id"));
            if (GuidOf(request, "Id") == Guid.Empty || buttons.Count == 0)
                return Result(InvalidParameters);
            buttons[0].Remove();
            State.ButtonsArray(State.FindMenu(Guid.Empty)).Insert(0, buttons[0]);
            return Result(None);
        }

        /// <summary>The item leaves the modules that list it.</summary>
        private JObject DeleteFromNextModule(JObject request)
        {
            var id = GuidOf(request, "Id");
            var listed = ModuleButtons(Guid.Empty).Select(b => State.FindMenu(State.IdOf(b))).Where(m => m != null)
                .SelectMany(m => State.ButtonsOf(m).Where(b => State.IdOf(b) == id)).ToList();
            if (listed.Count == 0)
                return Result(InvalidParameters);
            foreach (var button in listed)
                button.Remove();
            return Result(None);
        }

        private JObject DeletePersonalSoundtrack(JObject request)
        {
            var buttons = State.FindButtons(GuidOf(request, "Id")).ToList();
            if (buttons.Count == 0)
                return Result(InvalidParameters);
            foreach (var button in buttons)
                button["PersonalSoundtrackId"] = null;
            return Result(None);
        }

        /// <summary>The group menu (reached by a custom group button) that holds that item.</summary>
        private JObject GroupHolding(Guid itemId)
        {
            var menu = State.FindParentMenu(itemId);
            if (menu == null)
                return null;
            var isGroup = State.FindButtons(State.IdOf(menu)).Any(b => (int?)b["Type"] == ButtonCustomGroup);
            return isGroup ? menu : null;
        }

        // ---- Cloud: accounts and licences. No licence is ever issued. ----

        private JObject FindAccount(string email)
        {
            return (State.Cloud["Accounts"] as JArray ?? new JArray()).OfType<JObject>()
                .FirstOrDefault(k => string.Equals((string)k["Email"], email, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Counts a failed try; true once the tries are used up.</summary>
        private bool Fail(string key)
        {
            int count;
            State.Failures.TryGetValue(key, out count);
            State.Failures[key] = ++count;
            return count >= ((int?)State.Cloud["MaxTries"] ?? 3);
        }

        private bool Blocked(string key)
        {
            int count;
            return State.Failures.TryGetValue(key, out count) && count >= ((int?)State.Cloud["MaxTries"] ?? 3);
        }

        /// <summary>Wrong credentials (InvalidLogin), validation code needed, too many tries, or the
        /// account's key (a login, not a licence).</summary>
        private JObject Auth(JObject request)
        {
            var email = (string)request["Email"] ?? string.Empty;
            var key = "auth:" + email.ToLowerInvariant();
            if (Blocked(key))
                return Result(TooMuchTry);
            var account = FindAccount(email);
            if (account == null || (string)account["Password"] != (string)request["Password"])
                return Result(Fail(key) ? TooMuchTry : InvalidLogin);
            if ((bool?)account["Validated"] != true)
                return Result(ValidationCodeRequired);
            return Result(None, "Key", (string)account["Key"]);
        }

        private JObject ValidationCode(JObject request)
        {
            var email = (string)request["Email"] ?? string.Empty;
            var key = "code:" + email.ToLowerInvariant();
            if (Blocked(key))
                return Result(TooMuchTry);
            var account = FindAccount(email);
            if (account == null || (string)request["Code"] != (string)State.Cloud["ValidationCode"])
                return Result(Fail(key) ? TooMuchTry : Failed);
            account["Validated"] = true;
            return Result(None);
        }

        /// <summary>A new account waits for its validation code; it never carries a licence.</summary>
        private JObject CreateAccount(JObject request)
        {
            var email = (string)request["Email"];
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty((string)request["Password"]))
                return Result(InvalidParameters);
            var account = FindAccount(email);
            if (account != null)
                return Result((bool?)account["Validated"] == true ? AccountAlreadyExists : AlreadyPendingConfirmation);
            var accounts = State.Cloud["Accounts"] as JArray;
            if (accounts == null)
                State.Cloud["Accounts"] = accounts = new JArray();
            accounts.Add(new JObject
            {
                ["Email"] = email, ["Password"] = request["Password"], ["FirstName"] = request["FirstName"], ["LastName"] = request["LastName"],
                ["Key"] = Guid.NewGuid().ToString(), ["Validated"] = false,
            });
            return Result(None);
        }

        /// <summary>Always refused: this stand-in never issues a licence.</summary>
        private JObject GetDeviceLicence(JObject request)
        {
            return Result(TokenNotFound, "Licence", null);
        }

        /// <summary>Always refused, with the code data/cloud.json gives the token (never None or
        /// TokenAlreadyActivated, which would go on to the licence), else TokenNotFound.</summary>
        private JObject ActivateToken(JObject request)
        {
            var key = "token:" + (string)request["AuthKey"];
            if (Blocked(key))
                return Result(TooMuchTry);
            var code = (int?)State.Cloud["Tokens"]?[(string)request["Token"] ?? string.Empty] ?? TokenNotFound;
            if (code == None || code == TokenAlreadyActivated)
                code = TokenCannotBeUsed;
            return Result(Fail(key) ? TooMuchTry : code);
        }
    }
}

using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Assets.Scripts.Business.Pictures;
using Assets.Scripts.Components;
using Assets.Scripts.Helpers;
using JsonFx.Json;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Models;
using Renvetec.Api.Common.Results;
using UnityEngine;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Application state shared by every screen: the saved configuration and server settings, the
    /// theme settings in use, the device licence, the internet state, parental control, and the
    /// pictures (cache, download, resources).
    /// </summary>
    public class RenvetecBusiness
    {
        private const string PictureCdnFormat = "http://cdn.media.example/pictures/{0}x{1}_{2}/{3}";
        private const int PictureQuality = 100;
        // Any answer of this plain host shows that the internet is reachable.
        private const string InternetProbeUrl = "http://alerts.example/GlobalAlert";
        private const int InternetProbeTimeoutMilliseconds = 5000;
        private const string DefaultThemeName = "Default";
        private const string DefaultThemeVariationSuffix = "Default";
        private const string ThemeSettingsResourcesFolder = "ThemeSettings/";

        private static RenvetecBusiness _instance;

        /// <summary>
        /// What ConfigurationPath holds.
        /// </summary>
        private class StoredState
        {
            public RenvetecConfiguration Configuration { get; set; }

            public Settings Settings { get; set; }
        }

        private RenvetecBusiness()
        {
            Load();
            DeviceLicenceFile = LoadDeviceLicence();
            PlayType = PlayType.Natif;
            CurrentBehaviour = RenvetecBehaviourModeEnum.Standard;
        }

        public static RenvetecBusiness Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RenvetecBusiness();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Starts a new session of the media center: the theme of the previous session and the
        /// typed log-in are dropped, and playback goes back to native on a player, or to a player of
        /// the network on any other device. The configuration, the settings, the licence and the
        /// internet state are kept.
        /// </summary>
        public static void Reset()
        {
            if (_instance == null)
                return;

            _instance.ThemeSettings = null;
            _instance.LastTypedEmail = null;
            _instance.LastTypedPassword = null;
            _instance.PlayType = new RenvetecPluginFirmwareBridge().IsRenvetecPlayer() ? PlayType.Natif : PlayType.Remote;
        }

        #region Configuration and settings

        public RenvetecConfiguration Configuration { get; private set; }

        /// <summary>
        /// The settings of the media server, saved with the configuration.
        /// </summary>
        public Settings Settings { get; set; }

        public ThemeSettings ThemeSettings { get; set; }

        public RenvetecBehaviourModeEnum CurrentBehaviour { get; set; }

        public PlayType PlayType { get; set; }

        public Guid AuthKey
        {
            get { return Configuration.AuthKey; }
        }

        public string Collection
        {
            get { return Configuration.LastCollectionUsed; }
        }

        public bool IsRenvetecCloud
        {
            get { return CurrentBehaviour == RenvetecBehaviourModeEnum.CloudMultiUser; }
        }

        public bool IsRenvetecNas
        {
            get { return CurrentBehaviour == RenvetecBehaviourModeEnum.ZBoxServer; }
        }

        /// <summary>
        /// What the user typed in the log-in form, kept while the form is rebuilt.
        /// </summary>
        public string LastTypedEmail { get; set; }

        public string LastTypedPassword { get; set; }

        private void Load()
        {
            StoredState state = null;
            try
            {
                if (File.Exists(BusinessPath.ConfigurationPath))
                {
                    state = JsonReader.Deserialize<StoredState>(File.ReadAllText(BusinessPath.ConfigurationPath));
                }
            }
            catch (Exception ex)
            {
                // An unreadable file starts again from a blank configuration.
                Debug.LogException(ex);
            }

            Configuration = state != null && state.Configuration != null ? state.Configuration : new RenvetecConfiguration();
            Settings = state != null && state.Settings != null ? state.Settings : new Settings();
            if (Settings.Folders == null)
            {
                Settings.Folders = new Folder[0];
            }
        }

        public void SaveConfiguration()
        {
            try
            {
                var text = JsonWriter.Serialize(new StoredState { Configuration = Configuration, Settings = Settings });
                var temporary = BusinessPath.ConfigurationPath + ".tmp";
                File.WriteAllText(temporary, text);
                if (File.Exists(BusinessPath.ConfigurationPath))
                {
                    File.Delete(BusinessPath.ConfigurationPath);
                }
                File.Move(temporary, BusinessPath.ConfigurationPath);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        #endregion

        #region Parental control

        /// <summary>
        /// A parental code has been chosen.
        /// </summary>
        public bool IsParentalControlConfigured
        {
            get { return !string.IsNullOrEmpty(Configuration.ParentalControlPinCode); }
        }

        /// <summary>
        /// Child mode is on: only media allowed for children are shown.
        /// </summary>
        public bool IsParentalControlActive
        {
            get { return IsParentalControlConfigured && Configuration.ParentalControlActive; }
            set { Configuration.ParentalControlActive = value; }
        }

        #endregion

        #region Licence

        /// <summary>
        /// The stored licence, or null when the device has none.
        /// </summary>
        public DeviceLicenceFile DeviceLicenceFile { get; private set; }

        /// <summary>
        /// True only for a licence issued for this device by the licence server, with its token,
        /// and not expired.
        /// </summary>
        public bool IsLicenceValid
        {
            get
            {
                var licence = DeviceLicenceFile;
                if (licence == null || licence.UserId == Guid.Empty || string.IsNullOrEmpty(licence.Token))
                    return false;

                var deviceId = GetDeviceId();
                if (string.IsNullOrEmpty(deviceId) || !string.Equals(licence.DeviceId, deviceId, StringComparison.Ordinal))
                    return false;

                return !licence.ExpirationDate.HasValue || licence.ExpirationDate.Value > DateTime.UtcNow;
            }
        }

        /// <summary>
        /// The identifier of this player, to which its licence is bound.
        /// </summary>
        public static string GetDeviceId()
        {
            return new RenvetecPluginFirmwareBridge().GetDeviceId();
        }

        /// <summary>
        /// Stores the licence document the licence server sent; a text that is not a licence is
        /// not stored.
        /// </summary>
        public void SaveDeviceLicence(string licence)
        {
            var parsed = DeviceLicenceFile.Parse(licence);
            if (parsed == null)
            {
                Debug.LogError("The licence received is not readable.");
                return;
            }

            try
            {
                File.WriteAllText(BusinessPath.DeviceLicencePath, licence);
                DeviceLicenceFile = parsed;

                // The account a valid licence was issued to signs this player in, and is kept for
                // offline starts.
                if (IsLicenceValid)
                {
                    Configuration.AuthKey = parsed.UserId;
                    Configuration.CacheAuthKey = parsed.UserId;
                    SaveConfiguration();
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        private static DeviceLicenceFile LoadDeviceLicence()
        {
            foreach (var path in new[] { BusinessPath.DeviceLicencePath, BusinessPath.FallbackDeviceLicencePath })
            {
                try
                {
                    if (!File.Exists(path))
                        continue;

                    var licence = DeviceLicenceFile.Parse(File.ReadAllText(path));
                    if (licence != null)
                        return licence;
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
            return null;
        }

        #endregion

        #region Connection

        public bool IsInternetActive { get; private set; }

        /// <summary>
        /// Asks a plain web host whether the internet is reachable; any answer counts.
        /// </summary>
        public IEnumerator CheckForInternetConnection()
        {
            var done = false;
            var reachable = false;
            var thread = new Thread(() =>
            {
                reachable = ProbeInternet();
                done = true;
            }) { IsBackground = true };
            thread.Start();

            while (!done)
            {
                yield return null;
            }

            IsInternetActive = reachable;
        }

        private static bool ProbeInternet()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(InternetProbeUrl);
                request.Method = "HEAD";
                request.Timeout = InternetProbeTimeoutMilliseconds;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                // An error page is still an answer.
                return ex.Response != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Tells why a request got no answer: no internet, the cloud down, or else the media server
        /// down or asleep.
        /// </summary>
        public IEnumerator CheckConnection(Action<TimeoutTypes> onResult)
        {
            yield return CheckForInternetConnection();

            TimeoutTypes type;
            if (!IsInternetActive)
            {
                type = TimeoutTypes.NoInternet;
            }
            else
            {
                IsAliveResult alive = null;
                yield return RenvetecCloudClient.IsAlive(result => alive = result);
                type = alive == null || alive.ErrorCode != ErrorCode.None ? TimeoutTypes.CloudDown : TimeoutTypes.ServerDownOrSleeping;
            }

            if (onResult != null)
                onResult(type);
        }

        /// <summary>
        /// Tells the user that a request got no answer in time.
        /// </summary>
        public void DisplayTimeoutOnCurrentContext()
        {
            var key = IsInternetActive ? "Messages.ServerTimeout" : "LogInPopup.NoInternet";
            NotifierHelper.Show(LocalizationComponent.TranslateText(key), NotificationType.Error);
        }

        #endregion

        #region Pictures

        /// <summary>
        /// Loads a picture of the given size, from the cache or else from the picture server; a
        /// high-priority request goes before the pictures waiting. onLoaded gets null when there is
        /// no picture.
        /// </summary>
        public IEnumerator GetSprite(string hash, PictureTypeEnum type, int width, int height, Action<Sprite> onLoaded, bool highPriority = false)
        {
            Sprite sprite = null;
            if (!string.IsNullOrEmpty(hash))
            {
                var path = GetPicturePath(hash, type, width, height);
                if (!File.Exists(path) && RenvetecPictureDownloadManager.Instance != null && !Configuration.IsOffline)
                {
                    var url = string.Format(PictureCdnFormat, width, height, PictureQuality, Uri.EscapeDataString(hash));
                    yield return RenvetecPictureDownloadManager.Instance.Download(url, path, highPriority, null);
                }

                if (File.Exists(path))
                {
                    sprite = LoadSprite(path);
                }
            }

            if (onLoaded != null)
                onLoaded(sprite);
        }

        public bool IsPictureInCache(string hash, PictureTypeEnum type, int width, int height)
        {
            return !string.IsNullOrEmpty(hash) && File.Exists(GetPicturePath(hash, type, width, height));
        }

        /// <summary>
        /// A picture shipped with the application; null when there is none at that path.
        /// </summary>
        public Sprite GetSpriteFromResource(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            return Resources.Load<Sprite>(path);
        }

        /// <summary>
        /// A picture of the application's view packages (menu bar icons...).
        /// </summary>
        public IEnumerator GetSpriteFromBundle(string path, Action<Sprite> onLoaded)
        {
            yield return null;
            var sprite = GetSpriteFromResource(path);
            if (onLoaded != null)
                onLoaded(sprite);
        }

        /// <summary>
        /// Removes the pieces of picture downloads that an earlier run left unfinished.
        /// </summary>
        public IEnumerator ClearDownloadCacheCoroutine()
        {
            foreach (PictureTypeEnum type in Enum.GetValues(typeof(PictureTypeEnum)))
            {
                var folder = BusinessPath.GetContextualPath(type.ToString());
                if (Directory.Exists(folder))
                {
                    foreach (var file in Directory.GetFiles(folder, "*.part"))
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch (IOException ex)
                        {
                            Debug.LogException(ex);
                        }
                    }
                }
                yield return null;
            }
        }

        private static string GetPicturePath(string hash, PictureTypeEnum type, int width, int height)
        {
            // The hash is used as a file name only.
            var name = string.Format("{0}x{1}_{2}", width, height, Path.GetFileName(hash));
            return Path.Combine(BusinessPath.GetContextualPath(type.ToString()), name);
        }

        private static Sprite LoadSprite(string path)
        {
            try
            {
                var texture = new Texture2D(2, 2);
                if (!texture.LoadImage(File.ReadAllBytes(path)))
                    return null;
                return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return null;
            }
        }

        #endregion

        #region Theme

        /// <summary>
        /// The default variation of the current theme ("Theme_Default").
        /// </summary>
        public string GetDefaultThemeVariation()
        {
            var theme = Settings != null && !string.IsNullOrEmpty(Settings.Theme) ? Settings.Theme : DefaultThemeName;
            return string.Format("{0}_{1}", theme, DefaultThemeVariationSuffix);
        }

        /// <summary>
        /// Reads the settings of a theme variation, from a downloaded theme or else from the
        /// application's resources; onLoaded gets null when the variation does not exist.
        /// </summary>
        public IEnumerator LoadThemeSettingsResources(string variation, Action<ThemeSettings> onLoaded)
        {
            ThemeSettings settings = null;
            if (!string.IsNullOrEmpty(variation))
            {
                string text = null;
                var downloaded = Path.Combine(BusinessPath.ThemesPath, Path.GetFileName(variation) + ".json");
                try
                {
                    if (File.Exists(downloaded))
                        text = File.ReadAllText(downloaded);
                }
                catch (IOException ex)
                {
                    Debug.LogException(ex);
                }

                if (text == null)
                {
                    var asset = Resources.Load<TextAsset>(ThemeSettingsResourcesFolder + variation);
                    if (asset != null)
                        text = asset.text;
                }

                if (text != null)
                {
                    try
                    {
                        settings = JsonReader.Deserialize<ThemeSettings>(text);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
            }

            yield return null;
            if (onLoaded != null)
                onLoaded(settings);
        }

        #endregion

        #region Files

        public IEnumerator GetHash(string path, Action<string> onResult)
        {
            yield return new AndroidBridge().GetHashEnum(onResult, path);
        }

        /// <summary>
        /// The sub-folders of a local folder, typed like the drives they sit on: the browsing helper
        /// lists the drives again for a Folder entry and asks the server for a RealPathMethod one.
        /// </summary>
        public FoldersResult GetFoldersFromUnity(string path)
        {
            try
            {
                var folders = Directory.GetDirectories(path)
                    .OrderBy(k => k, StringComparer.OrdinalIgnoreCase)
                    .Select(k => FolderInfo.Create(Path.GetFileName(k), k, FolderInfoType.Drive, BrowseStorageMethod.SenselessBrowsingMethod))
                    .ToArray();
                return new FoldersResult { ErrorCode = ErrorCode.Ok, Folders = folders };
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return new FoldersResult { ErrorCode = ErrorCode.Failed, Folders = new FolderInfo[0] };
            }
        }

        /// <summary>
        /// The files of a local folder whose extension is one of extensions (all files when none).
        /// </summary>
        public FilesResult GetFilesFromUnity(string path, string[] extensions)
        {
            try
            {
                var files = Directory.GetFiles(path)
                    .Where(k => extensions == null || extensions.Length == 0 ||
                                extensions.Any(e => string.Equals(NormalizeExtension(e), Path.GetExtension(k), StringComparison.OrdinalIgnoreCase)))
                    .OrderBy(k => k, StringComparer.OrdinalIgnoreCase)
                    .ToArray();
                return new FilesResult { ErrorCode = ErrorCode.Ok, FilesWithPath = files };
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return new FilesResult { ErrorCode = ErrorCode.Failed, FilesWithPath = new string[0] };
            }
        }

        /// <summary>
        /// Whether a folder holds a DVD (VIDEO_TS) or a Blu-ray (BDMV) structure, or is one.
        /// </summary>
        public ZappitiExplorer.StructureType GetStructureType(string path)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                return ZappitiExplorer.StructureType.None;

            var name = Path.GetFileName(path.TrimEnd('/', '\\'));
            if (string.Equals(name, "BDMV", StringComparison.OrdinalIgnoreCase) || Directory.Exists(Path.Combine(path, "BDMV")))
                return ZappitiExplorer.StructureType.BDMV;
            if (string.Equals(name, "VIDEO_TS", StringComparison.OrdinalIgnoreCase) || Directory.Exists(Path.Combine(path, "VIDEO_TS")))
                return ZappitiExplorer.StructureType.DVD;
            return ZappitiExplorer.StructureType.None;
        }

        private static string NormalizeExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
                return extension;
            return extension.StartsWith(".") ? extension : "." + extension;
        }

        #endregion
    }
}

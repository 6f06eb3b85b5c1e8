/*
 * Defines the on-device folders and file paths the app uses. A static constructor runs on first
 * access to any member. It fixes each cache, content and configuration path under the persistent
 * data folder, creates those folders, and creates the shared common folder that holds the licence
 * files. Helper methods build per-user, per-collection and language paths from these roots, and
 * one empties a folder. Tool names and download addresses are fixed values. The tool folders sit
 * under Unity's persistentDataPath rather than under the fixed folder.
 */
using System;
using Debug = UnityEngine.Debug;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Business
{
    static class BusinessPath
    {
        public static string CommonPath
        {
            get { return "/sdcard/Android/data/com.elvenix.global/"; }
        }
        public static string DeviceLicencePath { get; private set; }
        public static string DeviceLicenceExceptionPath { get; private set; }
        public static string FallbackDeviceLicencePath { get; private set; }
        private static string _zappitiPersistentDataPath;
        /// <summary>
        /// Set once on first read and never changed afterwards; PersistentDataPath and every
        /// contextual path are built on it.
        /// </summary>
        public static string ZappitiPersistentDataPath
        {
            get
            {
                if (_zappitiPersistentDataPath == null)
                {
                    _zappitiPersistentDataPath = "/sdcard/Android/data/com.elvenix.zmc4k/files/";
                }
                return _zappitiPersistentDataPath;
            }
        }

        public static string ExplorerPersistentDataPath
        {
            get
            {
                return "/sdcard/Android/data/com.elvenix.zappitiexplorer/files/";
            }
        }
        public static string PersistentDataPath
        {
            get
            {
                return ZappitiPersistentDataPath;
            }
        }
        public static string ConfigurationPath { get; private set; }
        public static string UpdatesPath { get; private set; }
        public static string LanguagesPath { get; private set; }
        public static string RequestCachePath { get; private set; }
        public static string MediaMenuRequestCachePath { get; private set; }
        public static string ThemesPath { get; private set; }
        public static string DownloadedPicturePath { get; private set; }

        public static string SoundtrackPath { get; private set; }
        public static string AnimatedBackgroundPath { get; private set; }

        /// <summary>
        /// Null or empty names are skipped, and an existing folder is left untouched.
        /// </summary>
        private static void CreateIfDontExist(string directory)
        {
            if (string.IsNullOrEmpty(directory))
                return;
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
        }
        
        /// <summary>
        /// ConfigurationPath names a file, so it is not created as a folder. The licence paths are
        /// only composed here, never checked.
        /// </summary>
        static BusinessPath()
        {
            CreateIfDontExist(PersistentDataPath);
            UpdatesPath = GetContextualPath("updates");
            CreateIfDontExist(UpdatesPath);
            LanguagesPath = GetContextualPath("Languages");
            CreateIfDontExist(LanguagesPath);
            RequestCachePath = GetContextualPath("RequestCache");
            CreateIfDontExist(RequestCachePath);
            MediaMenuRequestCachePath = GetContextualPath("MediaMenuRequestCache");
            CreateIfDontExist(MediaMenuRequestCachePath);
            ThemesPath = GetContextualPath("Themes");
            CreateIfDontExist(ThemesPath);
            DownloadedPicturePath = GetContextualPath("DownloadedPicture");
            CreateIfDontExist(DownloadedPicturePath);
            SoundtrackPath = GetContextualPath("Soundtracks");
            CreateIfDontExist(SoundtrackPath);
            AnimatedBackgroundPath = GetContextualPath("AnimatedBackgrounds");
            CreateIfDontExist(AnimatedBackgroundPath);
            ConfigurationPath = GetContextualPath("configuration.dat");
            CreateIfDontExist(CommonPath);
            DeviceLicencePath = Path.Combine(CommonPath, "deviceLicence.xml");
            DeviceLicenceExceptionPath = Path.Combine(CommonPath, "deviceLicenceException.xml");
            // The fallback licence lives in another app's data folder and is a fixed full path,
            // not one combined from CommonPath.
            FallbackDeviceLicencePath = "/sdcard/Android/data/com.elvenix.zappitiexplorer/files/deviceLicence.xml";
        }

        public static string GetLanguageFile(string languageFileName)
        {
            return Path.Combine(LanguagesPath, languageFileName);
        }


        public static string GetLanguageFileVersionPath()
        {
            return Path.Combine(LanguagesPath, "version.txt");
        }

        public static string GetInstallerPath(string packageName)
        {
            return Path.Combine(UpdatesPath, packageName);
        }
        
        /// <summary>
        /// Deletes every subfolder and the top-level files but keeps the folder itself.
        /// GetDirectories also lists nested folders, and deleting a parent recursively removes
        /// children still in the list, hence the Exists check before each delete. A missing folder
        /// does nothing.
        /// </summary>
        public static void DeleteAllFilesInsideFolder(string folder)
        {
            if (!Directory.Exists(folder))
                return;
            foreach (var directory in Directory.GetDirectories(folder, "*", SearchOption.AllDirectories))
            {
                if (Directory.Exists(directory))
                    Directory.Delete(directory, true);
            }
            foreach (var file in Directory.GetFiles(folder))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Each user gets a folder named after the key's default string form (32 hex digits with
        /// hyphens), directly under the persistent data folder. The folder is not created here.
        /// </summary>
        public static string GetUserPath(Guid authKey)
        {

            return GetContextualPath(authKey.ToString());
        }

        public static string GetCollectionPath(Guid authKey, string collection)
        {
            return Path.Combine(GetUserPath(authKey), collection);
        }
        
        /// <summary>
        /// Example: key K and collection "Movies" give
        /// &lt;persistent&gt;/K/Movies/LocalCacheDB.dat.
        /// </summary>
        public static string GetDatabasePath(Guid authKey, string collection)
        {
            return Path.Combine(GetCollectionPath(authKey, collection), string.Format("LocalCacheDB.dat"));
        }

        public static string GetContextualPath(string name)
        {
            return Path.Combine(PersistentDataPath, name);
        }

        /// <summary>
        /// Unlike the folders set up in the static constructor, this folder is not created on
        /// access.
        /// </summary>
        public static string SoundtrackCache
        {
            get
            {
                return Path.Combine(PersistentDataPath, "SoundtracksCache");
            }
        }

        /// <summary>
        /// The tool folders use Unity's persistentDataPath, which can differ from the fixed
        /// persistent folder above.
        /// </summary>
        public static string SoundtrackToolsDirectory
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, "Tools/FFmpeg");
            }
        }

        public static string StreamingToolDirectory
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, "Tools/Streaming");
            }
        }

        public static string StreamingToolFileName
        {
            get
            {
                return "HandBrakeCLI.exe";
            }
        }

        public static string StreamingToolDownloadUrl
        {
            get
            {
                return "https://downloads.mediacenter.example/Version/Download?application=HandBrakeCLI&platform=Windows";
            }
        }

        public static string FFmpegToolFileName
        {
            get
            {
                    return "ffmpeg.exe";
            }
        }

        public static string FFprobeToolFileName
        {
            get
            {
                    return "ffprobe.exe";
            }
        }
        public static string FFmpegToolDownloadUrl
        {
            get
            {
                    return "https://downloads.mediacenter.example/Version/Download?application=FFmpeg&platform=Windows";
            }
        }
        public static string FFprobeToolDownloadUrl
        {
            get
            {
                    return "https://downloads.mediacenter.example/Version/Download?application=FFprobe&platform=Windows";
            }
        }
    }
}

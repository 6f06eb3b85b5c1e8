/*
 * Plays media on Android by handing videos, streams and trailers to the default Android player
 * through AndroidBridge or a Java plugin class, while video playlists and music go through
 * RenvetecPluginFirmwareBridge. A local path is checked for existence before each launch, and
 * failures are reported to the user through NotifierHelper instead of being thrown. Music playback
 * builds a naturally sorted list of music files around the chosen file. A coroutine then feeds
 * that list to the firmware bridge in batches and launches it at the chosen index.
 * LastVideoPlayedInfo is static state shared across the app, and the bookmark lookup reads its
 * mount path.
 */
using Assets.Scripts.API;
using Assets.Scripts.Business;
using Assets.Scripts.Business.Youtube.YoutubeExtractor;
using Assets.Scripts.Components;
using Assets.Scripts.Controllers;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Youtube;
using Media = Renvetec.Api.Common.Media;

namespace Assets.Scripts.Helpers.PlayerHelpers
{
    /// <summary>
    /// Static, process-wide record of the last video; GetLastVideoBookmarkValues reads
    /// VideoMountPath, so a lookup made before Set has run passes a null path to the bridge.
    /// </summary>
    public static class LastVideoPlayedInfo
    {
        public static string VideoMountPath;
        public static Renvetec.Api.Common.Button VideoButton;
        public static Media Media;

        public static void Set(string mountpath, Renvetec.Api.Common.Button button, Media media)
        {
            VideoMountPath = mountpath;
            VideoButton = button;
            Media = media;
        }
    }

    public class AndroidPlayerHelper : AbstractPlayerHelper
    {
        public override void OpenWithDefaultSystemApplication(string url)
        {
            AndroidBridge androidBridge = new AndroidBridge();
            androidBridge.GotoUrlWithDefaultAndroidApp(url);
        }


        public override IEnumerator PlayNatif(string contextualMediaPath, string uiMediaPath, Action<PlayNatifResult> playNatifReturn, Guid mediaId = default(Guid))
        {
            var playNatifResult = new PlayNatifResult { IsVideoStarted = false, IsVideoStartedWithMenuBluRay = false };

            // Normalizes the Unicode form of the path so the existence check and the player see
            // one consistent spelling of accented names.
            contextualMediaPath = contextualMediaPath.Normalize();

            bool isVideoStarted;
            var androidBridge = new AndroidBridge();
            // Manage case of missing file (wrong path or something else)
            try
            {
                // URLs skip the file check; a missing local file gets its own message and ends the
                // coroutine after reporting IsVideoStarted false, so the generic play error below
                // is not shown as well.
                if (!IsUrl(contextualMediaPath) && !Exist(contextualMediaPath))
                {
                    NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.ErrorMissingMedia", uiMediaPath ?? contextualMediaPath), NotificationType.Error);
                    playNatifReturn?.Invoke(playNatifResult);
                    yield break;
                }
  
                // An exception from the bridge is treated like a refusal to play: both lead to the
                // generic play error and IsVideoStarted false.
                isVideoStarted = androidBridge.PlayMP4WithDefaultPlayer(contextualMediaPath);
            }
            catch (Exception)
            {
                isVideoStarted = false;
            }

            if (!isVideoStarted)
            {
                NotifierHelper.Show(string.Format(LocalizationComponent.TranslateText("Messages.ErrorPlayMedia"), uiMediaPath ?? contextualMediaPath), NotificationType.Error);
            }

            if (playNatifReturn != null)
            {
                playNatifResult.IsVideoStarted = isVideoStarted;
                playNatifReturn(playNatifResult);
            }
        }

        public override IEnumerator PlayStream(string streamUrl, Media media)
        {
            AndroidJavaObject activity;
            AndroidJavaClass bridge;
            try
            {
                // The plugin needs the current Unity activity; if either Java lookup throws, the
                // error is only logged and nothing is played or reported to the user.
                activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
                bridge = new AndroidJavaClass("com.elvenix.zmc4k.pluginandroid.Bridge");
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                yield break;
            }

            bridge.CallStatic("Streaming", activity, streamUrl);
        }


        public override IEnumerator PlayTrailer(YoutubeTrailerResult[] youtubeTrailers, Action<bool> trailerStarted)
        {
            // A null trailer list ends quietly without calling trailerStarted; the same happens
            // below when no download URL is extracted.
            if (youtubeTrailers == null)
                yield break;

            string videoResultUrl = string.Empty;
            // The extractor must be initialised before GetDownloadUrl runs on the worker thread.
            yield return YoutubeExtractorHelper.Init();
            ThreadedMethod method = new ThreadedMethod(() =>
            {
                // Only the first trailer's Key is used, turned into a standard watch URL.
                videoResultUrl = YoutubeExtractorHelper.GetDownloadUrl(string.Format("https://www.youtube.com/watch?v={0}", youtubeTrailers.First().Key));
            });

            IEnumerator methodEnumerator = method.WaitThreadOver();
            // Drains the thread-wait enumerator one step per frame so the main thread is not
            // blocked while the URL is extracted.
            while (methodEnumerator.MoveNext())
                yield return null;

            if (string.IsNullOrWhiteSpace(videoResultUrl))
                yield break;

            // PlayNatif is driven inline instead of started as a coroutine, and its result is
            // forwarded as the trailer flag; the empty uiMediaPath is not null, so any error
            // message shows an empty name.
            IEnumerator playVideoEnumerator = PlayNatif(videoResultUrl, string.Empty, (playrResult) => { trailerStarted(playrResult.IsVideoStarted); });
            while (playVideoEnumerator.MoveNext())
                yield return null;
        }

        public override bool NeedsFourCC(string contextualPath)
        {
            return FourCC.IsSupported(contextualPath);
        }

        public override bool VideoPlaylist(string[] playlist, string currentVideo)
        {
            // An empty or null playlist counts as success, and nothing is written or launched.
            if (playlist == null || playlist.Count() == 0)
                return true;

            bool success;
            var fileVideo = Application.persistentDataPath + "/RenvetecExplorerPlaylist.txt";
            var fileVideoTitle = Application.persistentDataPath + "/RenvetecExplorerPlaylist_title.txt";
            var windowmode = "local";

            // With no current video, playback starts at the first entry; that entry is what gets
            // checked for existence.
            if (string.IsNullOrEmpty(currentVideo))
                currentVideo = playlist[0];

            var renvetecPluginFirmwareBridge = new RenvetecPluginFirmwareBridge();
            try
            {
                if (!IsUrl(currentVideo) && !Exist(currentVideo))
                {
                    NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.ErrorMissingMedia", currentVideo), NotificationType.Error);
                    return false;
                }

                if (File.Exists(fileVideo))
                    File.Delete(fileVideo);
                using (var writeFile = new StreamWriter(fileVideo, true))
                {
                    foreach (var item in playlist)
                        writeFile.Write("file://" + Uri.EscapeDataString(item) + "\r\n");
                }

                if (File.Exists(fileVideoTitle))
                    File.Delete(fileVideoTitle);
                using (var writeFile = new StreamWriter(fileVideoTitle, true))
                {
                    // Titles are the part after the last slash, for example "a b.mkv", and they
                    // stay line-aligned with the URI file.
                    foreach (var item in playlist)
                        writeFile.Write(item.Split('/').Last() + "\r\n");
                }

                bool repeatBool = RenvetecBusiness.Instance.Configuration.RepeatVideo;
                // Index 0 and the "local" window mode are passed as fixed values, while repeat
                // follows the configuration.
                success = (renvetecPluginFirmwareBridge.VideoPlaylist(fileVideo, fileVideoTitle, currentVideo, 0, repeatBool, windowmode));
            }
            catch (Exception e)
            {
                // The exception message is shown as it is, braces and all.
                NotifierHelper.Show(e.Message, NotificationType.Error);
                success = false;
            }

            // On a caught exception the user sees two notifications: the raw message and then this
            // generic one.
            if (!success)
                NotifierHelper.Show(string.Format(LocalizationComponent.TranslateText("Messages.ErrorPlayMedia"), currentVideo ?? string.Empty), NotificationType.Error);

            return success;
        }

        public override bool OpenMusicFile(string contextualMediaPath, string uiMediaPath, bool subFolderIncluded = false, bool forcePlaylist = false)
        {
            RenvetecPluginFirmwareBridge renvetecPluginFirmwareBridge = new RenvetecPluginFirmwareBridge();
            // Disable always
            renvetecPluginFirmwareBridge.SetRepeatMusicMode(false);
            // Repeat and shuffle are set before the file check, so they change even when the file
            // turns out to be missing.
            renvetecPluginFirmwareBridge.SetShuffleMode(RenvetecBusiness.Instance.Configuration.ShuffleMusicMode);

            try
            {
                if (!IsUrl(contextualMediaPath) && !Exist(contextualMediaPath))
                {
                    NotifierHelper.Show(LocalizationComponent.TranslateText("Messages.ErrorMissingMedia", uiMediaPath ?? contextualMediaPath), NotificationType.Error);
                    return false;
                }

                int position;
                string[] playlist = CreatePlaylist(contextualMediaPath, out position, subFolderIncluded, forcePlaylist);
                // Returns true as soon as the coroutine is started; whether the tracks were queued
                // or launched is not reported back.
                RootController.Instance.StartCoroutine(PreparePlaylistCoroutine(playlist, position));
            }
            catch (Exception)
            {
                NotifierHelper.Show(string.Format(LocalizationComponent.TranslateText("Messages.ErrorPlayMedia"), uiMediaPath ?? contextualMediaPath ?? string.Empty), NotificationType.Error);
                return false;
            }

            return true;
        }


        private IEnumerator PreparePlaylistCoroutine(string[] playlist, int position)
        {
            RenvetecPluginFirmwareBridge renvetecPluginFirmwareBridge = new RenvetecPluginFirmwareBridge();
            // Stop if playing
            renvetecPluginFirmwareBridge.StopMusic();

            // Add tracks into the playlist in batches of at most 200
            int count = playlist.Length;
            int i = 0;
            int take = 200;
            // Example: 450 tracks give Ceiling(450/200) = 3 batches of 200, 200 and 50; an empty
            // list gives 0 batches, and LaunchPlaylist still runs.
            int nbTimes = (int)Math.Ceiling((decimal)count / take);
            int alreadyTaken = 0;
            while (i < nbTimes)
            {
                renvetecPluginFirmwareBridge.AddTracksToPlaylist(playlist.Skip(alreadyTaken).Take(take).ToArray());

                alreadyTaken = alreadyTaken + take;
                i++;

                // Give time to asynchronous process task done
                yield return null;
            }
            
            // Launch Playlist
            renvetecPluginFirmwareBridge.LaunchPlaylist(position);
        }

        private string[] CreatePlaylist(string filepath, out int position, bool subFolderIncluded = false, bool forcePlaylist = false)
        {
            position = 0;
            int positionCounter = 0;
            var listFiles = new System.Collections.Generic.List<string>();

            // A folder path is listed as is; for a file path, its parent folder is listed.
            string folderPath = Directory.Exists(filepath) ? filepath : Path.GetDirectoryName(filepath);
            string[] files;
            try
            {
                // Only with playlist mode configured, or forced, is the whole folder scanned,
                // recursively if subFolderIncluded; otherwise the list is the single file.
                if (RenvetecBusiness.Instance.Configuration.PlaylistMusic || forcePlaylist)
                    files = subFolderIncluded ? Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories) : Directory.GetFiles(folderPath);
                else
                    files = new string[] { filepath };

                files = NaturalComparer.Sort(files);

                foreach (var fileItem in files)
                {
                    if (ScanConst.IsMusicFile(Path.GetExtension(fileItem)))
                    {
                        // Position is the index among kept music files only, for example [a.txt,
                        // b.mp3, c.mp3] opened on c.mp3 gives 1. The match is exact string
                        // equality, so a folder path, or a path spelled differently from the
                        // listing, leaves 0.
                        if (fileItem == filepath)
                            position = positionCounter;

                        listFiles.Add(fileItem);
                        positionCounter++;
                    }
                }

                files = listFiles.ToArray();
            }
            catch (Exception)
            {
                // Any I/O failure goes on to OpenMusicFile, which reports it and returns false.
                throw;
            }

            return files;
        }



        public override string GetLastVideoBookmarkValues()
        {
            AndroidBridge androidBridge = new AndroidBridge();
            return androidBridge.GetBookmarkValues(LastVideoPlayedInfo.VideoMountPath);
        }


        protected override IEnumerator GetYoutubeVideoUrl(string youtubevideoId, Action<string> onResult)
        {
            string url = null;
            // The error code is ignored; if the callback never runs, null is passed on.
            yield return RootController.Instance.StartCoroutine(GetYoutubeExtractedLaunchUrl(youtubevideoId, (string extractedUrl, Renvetec.Api.Common.ErrorCode errorCode) => { url = extractedUrl; }));

            onResult?.Invoke(url);
        }

        /// <summary>
        /// Does nothing on this platform.
        /// </summary>
        public override void SetIsPlaying(bool isPlaying) { }
    }
}

/*
 * Abstract base for the platform media players: subclasses supply playback of files, playlists,
 * music, streams and trailers, while the base adds shared YouTube URL helpers and a remote start
 * that posts a request to another host. Every method returning IEnumerator is a Unity coroutine,
 * so results come back through callbacks rather than return values. Work that may block, such as
 * URL extraction or the HTTP call, runs inside a ThreadedMethod, and the coroutine polls it frame
 * by frame. Credentials and collection data come from the RenvetecBusiness singleton, and nested
 * coroutines run on RootController.Instance.
 */
using Assets.Scripts.API;
using Assets.Scripts.Business;
using Assets.Scripts.Business.Youtube.YoutubeExtractor;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers.PathHelpers;
using JsonFx.Json;
using System;
using System.Collections;
using System.IO;
using System.Text;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Youtube;
using Ude;
using Assets.Scripts.Helpers.ScreenHelpers;
using System.Diagnostics;
using System.Threading;
using Ionic.Zip;
using ThreadState = System.Threading.ThreadState;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Helpers.PlayerHelpers
{
    /// <summary>
    /// Result handed to the PlayNatif callback; the two flags separate a plain start from a start
    /// that opened a Blu-ray menu.
    /// </summary>
    public class PlayNatifResult
    {
        public bool IsVideoStarted { get; set; }
        public bool IsVideoStartedWithMenuBluRay { get; set; }
    }

    public abstract class AbstractPlayerHelper
    {
        public abstract bool VideoPlaylist(string[] playlist, string currentVideo);

        public abstract bool OpenMusicFile(string contextualMediaPath, string uiMediaPath, bool subFolderIncluded = false, bool forcePlaylist = false);

        public abstract void OpenWithDefaultSystemApplication(string url);

        /// <summary>
        /// The callback may be null, as PlayYoutubeVideo passes it, so implementations must
        /// tolerate a missing callback.
        /// </summary>
        public abstract IEnumerator PlayNatif(string contextualMediaPath, string uiMediaPath, Action<PlayNatifResult> playNatifReturn, Guid mediaId = default(Guid));

        public abstract IEnumerator PlayStream(string streamurl, Renvetec.Api.Common.Media media);

        public abstract void SetIsPlaying(bool isPlaying);

        public abstract IEnumerator PlayTrailer(YoutubeTrailerResult[] videoResult, Action<bool> isVideoStarted);

        /// <summary>
        /// Builds the watch URL without waiting and without yielding, so the coroutine ends on its
        /// first step; onResult is optional.
        /// </summary>
        public IEnumerator GetYoutubeLaunchUrl(string videoId, Action<string> onResult)
        {
            var url = string.Format("https://www.youtube.com/watch?v={0}", videoId);
          
            if (onResult != null)
            {
                onResult(url);
            }
            yield break;
        }

       /// <summary>
       /// Does nothing without a callback; otherwise prepares the extractor, resolves the direct
       /// media URL on a worker thread and reports it with an ErrorCode.
       /// </summary>
       public IEnumerator GetYoutubeExtractedLaunchUrl(string videoId, Action<string, Renvetec.Api.Common.ErrorCode> onResult)
        {
            if (onResult == null)
                yield break;

            var uri = string.Format("https://www.youtube.com/watch?v={0}", videoId);

            string readableUrl = string.Empty;
            yield return YoutubeExtractorHelper.Init();

            // readableUrl is written by the worker thread and read only after WaitThreadOver has
            // finished stepping.
            var method = new ThreadedMethod(() =>
            {
                readableUrl = YoutubeExtractorHelper.GetDownloadUrl(uri);
            }, TimeSpan.FromSeconds(10d));

            // Stepping the wait by hand yields one frame per poll, so the main thread is never
            // blocked.
            var waitThreadOver = method.WaitThreadOver();
            while (waitThreadOver.MoveNext())
                yield return null;

            // A timeout after 10 seconds is reported as AreaNotAvailableForMedia, which callers
            // can tell apart from an empty extraction (Error).
            if (method.HasTimedOut)
            {
                onResult(null, Renvetec.Api.Common.ErrorCode.AreaNotAvailableForMedia);
                yield break;
            }

            if (String.IsNullOrWhiteSpace(readableUrl))
            {
                onResult(null, Renvetec.Api.Common.ErrorCode.Error);
                yield break;
            }

            onResult?.Invoke(readableUrl, Renvetec.Api.Common.ErrorCode.NoError);
        }

        protected abstract IEnumerator GetYoutubeVideoUrl(string youtubevideoId, Action<string> onResult);

        /// <summary>
        /// Starts playback on another host: it first simulates user activity, then resolves the
        /// folder for databasePath and posts a StartVideoExRequest as UTF-8 JSON. onResult gets the
        /// deserialized reply, a Failed result if the call throws, or null if the server returns
        /// null.
        /// </summary>
        public IEnumerator PlayRemote(Guid mediaId, string databasePath, string destination, Action<StartVideoExResult> onResult)
        {
            yield return RootController.Instance.StartCoroutine(RootController.Instance.SimulateUserActivityOnPlayer());

            var pathHelper = PathHelperFactory.Create();

            var trueFolder = pathHelper.GetFolderFromDatabasePath(databasePath);

            // Copies the resolved folder into the API Folder type so that it is serialized inside
            // the request.
            var folder = new Renvetec.Api.Common.Folder()
            {
                Path = trueFolder.Path,
                UserName = trueFolder.UserName,
                UserCryptedPassword = trueFolder.UserCryptedPassword,
                Type = trueFolder.Type,
                Host = trueFolder.Host,
                Domain = trueFolder.Domain,
                StorageId = trueFolder.StorageId
            };

            var json = JsonWriter.Serialize(new StartVideoExRequest()
            {
                ApiKey = AbstractZappitiClient.GetApiKey(),
                AuthKey = RenvetecBusiness.Instance.AuthKey,
                Collection = RenvetecBusiness.Instance.Collection,
                Ip = RenvetecBusiness.Instance.Configuration.Ip,
                Port = RenvetecBusiness.Instance.Configuration.Port,
                MediaId = mediaId,
                DatabasePath = databasePath,
                Folder = folder
            });

            StartVideoExResult res = null;

            var threadedMethodStartVideo = new ThreadedMethod(() =>
            {
                Byte[] encodedJson = Encoding.UTF8.GetBytes(json);

                var webRequestHelper = new WebRequestHelper();
                try
                {
                    var requestTimeOutInSec = 10;
                    // destination is used as the host, with port 8990 and the StartVideo path
                    // appended; the 10-second limit is passed in milliseconds.
                    var result = webRequestHelper.GetStringUtf8("http://" + destination + ":8990/StartVideo", null, encodedJson, requestTimeOutInSec * 1000);
                    if (result != null)
                    {
                        res = JsonFx.Json.JsonReader.Deserialize<StartVideoExResult>(result);
                    }
                }
                catch (Exception ex)
                {
                    res = new StartVideoExResult() { ErrorCode = Assets.Scripts.API.ErrorCode.Failed };
                    Debug.LogError(ex);
                }

            }, default(TimeSpan?));

            yield return RootController.Instance.StartCoroutine(threadedMethodStartVideo.WaitThreadOver());

            onResult(res);
        }

        /// <summary>
        /// Asks the subclass for a playable URL and stops silently if none comes back; the same URL
        /// serves as both the contextual and the UI path.
        /// </summary>
        public IEnumerator PlayYoutubeVideo(string youtubevideoId)
        {
            string videoUrl = null;
            yield return RootController.Instance.StartCoroutine(GetYoutubeVideoUrl(youtubevideoId, k => videoUrl = k));
            if (videoUrl == null) yield break;
            var playNatif = PlayNatif(videoUrl, videoUrl, null);
            while (playNatif.MoveNext())
                yield return null;
        }
        public abstract bool NeedsFourCC(string contextualPath);

        public virtual string GetLastVideoBookmarkValues()
        {
            return "";
        }

        protected bool IsUrl(string videoPath)
        {
            return videoPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                videoPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        protected bool Exist(string videoPath)
        {
            return File.Exists(videoPath) || Directory.Exists(videoPath);
        }
    }
}

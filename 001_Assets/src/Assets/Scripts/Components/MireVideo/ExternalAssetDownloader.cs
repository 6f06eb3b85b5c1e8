/*
 * Downloads a video file to a temporary path beside the destination and shows progress on a
 * slider. When the download completes, the temporary file is moved onto the destination. A HEAD
 * request first reads the file size and compares it with the available space. CancelDownload is
 * the shared cleanup for cancels and errors: it drops the client, removes the temporary file, and
 * marks the download as cancelled and finished. Callers start DownloadVideo, wait on
 * WaitUntilDownloadFinished, then check IsCanceled.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net;
using Assets.Scripts.Business;
using Assets.Scripts.Helpers;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;

namespace Assets.Scripts.Components.MireVideo
{
    public class ExternalAssetDownloader : MonoBehaviour
    {
        [SerializeField]
        private Slider _downloadSlider;

        /// <summary>
        /// Set on success or on cancel; WaitUntilDownloadFinished waits on it.
        /// </summary>
        private bool _downloadTerminated;

        private bool _canceled;

        private WebClient _webClient;

        /// <summary>
        /// Destination path. The download writes to this path with "tmp" appended.
        /// </summary>
        private string _currentPath;

        /// <summary>
        /// Returns right after starting the async download; completion is reported through
        /// _downloadTerminated. A download already running is cancelled first.
        /// </summary>
        public IEnumerator DownloadVideo(string url, string destination)
        {
            if (_webClient != null)
            {
                CancelDownload();
            }

            try
            {
                WebRequest webRequest = WebRequest.Create(url);
                webRequest.Method = "HEAD";

                float size = 0;

                using (WebResponse webResponse = webRequest.GetResponse())
                {
                    // A missing or non-numeric Content-Length header throws here, and the catch
                    // below reports it as an error.
                    size = float.Parse(webResponse.Headers.Get("Content-Length"));
                }

                RenvetecPluginFirmwareBridge bridge = new RenvetecPluginFirmwareBridge();
                // The comparison uses the byte count from the header and the value returned by the
                // bridge.
                if (bridge.GetAvailableSpace() < size)
                {
                    NotifyError("MireVideo.NotEnoughSpace", "Espace inssufisant pour télécharger le fichier : " + destination);
                    yield break;
                }

                _currentPath = destination;

                _webClient = new WebClient();

                _webClient.DownloadFileCompleted += OnDownloadCompleated;
                _webClient.DownloadProgressChanged += OnDownloadProgressChanged;

                // Writing to a separate temporary name keeps any existing destination file in
                // place until the download succeeds.
                _webClient.DownloadFileAsync(new Uri(url), _currentPath + "tmp");
            }
            catch (Exception error)
            {
                NotifyError("MireVideo.Error", error.Message);

                yield break;
            }
        }

        /// <summary>
        /// ProgressPercentage runs from 0 to 100, so the slider gets a value from 0 to 1; for
        /// example 42 becomes 0.42.
        /// </summary>
        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs arguments)
        {
            _downloadSlider.value = (float)arguments.ProgressPercentage/100;
        }

        /// <summary>
        /// A cancelled download was already cleaned up by CancelDownload and stops here.
        /// </summary>
        void OnDownloadCompleated(object sender, AsyncCompletedEventArgs arguments)
        {
            if (arguments.Cancelled)
            {
                return;
            }

            if (arguments.Error != null)
            {
                // The cleanup runs before the error message and runs again inside NotifyError. The
                // second call finds no client or temporary file left.
                CancelDownload();

                NotifyError("MireVideo.Error", arguments.Error.Message);

                return;
            }

            // A file of 1 KB or less is downloaded again over the old one, which the move replaces.
            File.Delete(_currentPath);
            File.Move(_currentPath + "tmp", _currentPath);

            // Marks the download finished without setting _canceled, which tells the caller the
            // file is ready.
            _downloadTerminated = true;
        }

        /// <summary>
        /// Shows a localized error notification by key, logs the detail, and cancels, so every
        /// error also ends the wait as cancelled.
        /// </summary>
        private void NotifyError(string messageType, string error)
        {
            NotifierHelper.Show(messageType, NotificationType.Error);
            
            Debug.LogError(error);

            CancelDownload();
        }

        public void CancelDownload()
        {
            if (_webClient != null)
            {
                _webClient.CancelAsync();
            }

            _webClient = null;

            if (_currentPath != null && File.Exists(_currentPath + "tmp"))
            {
                System.IO.File.Delete(_currentPath + "tmp");
            }

            _currentPath = null;

            _canceled = true;
            _downloadTerminated = true;
        }

        /// <summary>
        /// Yields once per frame until the download succeeds or is cancelled.
        /// </summary>
        public IEnumerator WaitUntilDownloadFinished()
        {
            while (!_downloadTerminated)
            {
                yield return null;
            }
        }

        public bool IsCanceled()
        {
            return _canceled;
        }
    }
}

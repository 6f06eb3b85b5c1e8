using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

namespace Assets.Scripts.Business.Pictures
{
    /// <summary>
    /// Downloads pictures into the local cache, a few at a time, on worker threads. Requests wait in
    /// a queue; a high-priority request goes before the waiting ones. Callbacks run on the main
    /// thread.
    /// </summary>
    public class RenvetecPictureDownloadManager : MonoBehaviour
    {
        private const int MaxParallelDownloads = 2;
        private const int TimeoutMilliseconds = 20000;

        private class DownloadRequest
        {
            public string Url;
            public string Destination;
            public Action<bool> OnDone;
            public volatile bool IsFinished;
            public bool IsSuccess;
        }

        private static RenvetecPictureDownloadManager _instance;

        private readonly LinkedList<DownloadRequest> _waiting = new LinkedList<DownloadRequest>();
        private readonly List<DownloadRequest> _running = new List<DownloadRequest>();

        public static RenvetecPictureDownloadManager Instance
        {
            get { return _instance; }
        }

        private void Awake()
        {
            _instance = this;
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Drops every request still waiting; their callers are told the download failed. Downloads
        /// already running finish into the cache.
        /// </summary>
        public void ResetManager()
        {
            var dropped = new List<DownloadRequest>(_waiting);
            _waiting.Clear();
            foreach (var request in dropped)
            {
                if (request.OnDone != null)
                    request.OnDone(false);
            }
        }

        /// <summary>
        /// Downloads url into destination and waits for the end; onDone gets true when the file is
        /// in place. A request for a file already being fetched waits for that download.
        /// </summary>
        public IEnumerator Download(string url, string destination, bool highPriority, Action<bool> onDone)
        {
            var done = false;
            var success = false;
            Action<bool> callback = ok =>
            {
                done = true;
                success = ok;
            };

            var request = new DownloadRequest { Url = url, Destination = destination, OnDone = callback };
            if (highPriority)
                _waiting.AddFirst(request);
            else
                _waiting.AddLast(request);

            while (!done)
            {
                yield return null;
            }

            if (onDone != null)
                onDone(success);
        }

        private void Update()
        {
            for (var i = _running.Count - 1; i >= 0; i--)
            {
                var request = _running[i];
                if (!request.IsFinished)
                    continue;

                _running.RemoveAt(i);
                if (request.OnDone != null)
                    request.OnDone(request.IsSuccess);
            }

            while (_running.Count < MaxParallelDownloads && _waiting.Count > 0)
            {
                var request = _waiting.First.Value;
                _waiting.RemoveFirst();

                // Someone else may have fetched the same file while this one waited.
                if (File.Exists(request.Destination))
                {
                    if (request.OnDone != null)
                        request.OnDone(true);
                    continue;
                }

                _running.Add(request);
                var thread = new Thread(() => Fetch(request)) { IsBackground = true };
                thread.Start();
            }
        }

        private static void Fetch(DownloadRequest request)
        {
            var temporary = request.Destination + ".part";
            try
            {
                var webRequest = (HttpWebRequest)WebRequest.Create(request.Url);
                webRequest.Timeout = TimeoutMilliseconds;
                webRequest.ReadWriteTimeout = TimeoutMilliseconds;

                using (var response = (HttpWebResponse)webRequest.GetResponse())
                using (var input = response.GetResponseStream())
                {
                    var folder = Path.GetDirectoryName(request.Destination);
                    if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                        Directory.CreateDirectory(folder);

                    using (var output = File.Create(temporary))
                    {
                        input.CopyTo(output);
                    }
                }

                // The file appears under its final name only once complete.
                if (File.Exists(request.Destination))
                    File.Delete(temporary);
                else
                    File.Move(temporary, request.Destination);

                request.IsSuccess = new FileInfo(request.Destination).Length > 0;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogWarning("Picture download failed: " + request.Url + " " + ex.Message);
                try
                {
                    if (File.Exists(temporary))
                        File.Delete(temporary);
                }
                catch (IOException)
                {
                }
                request.IsSuccess = false;
            }
            finally
            {
                request.IsFinished = true;
            }
        }
    }
}

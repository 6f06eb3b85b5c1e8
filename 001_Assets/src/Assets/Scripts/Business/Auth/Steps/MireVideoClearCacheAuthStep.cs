/*
 * Removes local mire video files that no longer match the remote content. CheckMireFiles returns
 * early when the firmware player has no mire video, or when the local folder is missing or empty.
 * Otherwise it fills a fresh root element from MireVideoComponent and checks each local file in
 * turn. Each check looks the file name up in a name-keyed dictionary of the element tree: an
 * unknown name is deleted, and a known one is compared with the server's Last-Modified date. The
 * dictionary and the root element are instance fields shared by these methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Assets.Scripts.Business;
using Assets.Scripts.Business.MireVideo;
using Assets.Scripts.Components.MireVideo;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Business.Auth.Steps
{
    internal class MireVideoClearCacheAuthStep: IAuthStep
    {
        /// <summary>
        /// Maps each element's Name to the element, for the whole tree below the root. When two
        /// elements share a name, the first one reached stays in the map.
        /// </summary>
        private Dictionary<string, MireVideoElement> _mireVideoElements = new Dictionary<string, MireVideoElement>();
        private MireVideoElement _rootMireVideoElement;

        #region IAuthStep implementation

        public IEnumerator DoWork(AuthSequenceContext context)
        {
            // Set before the file check, so the step reports no error whether or not files are
            // removed; request and delete failures are only logged.
            context.CurrentConnectError = ConnectErrorEnum.None;
            yield return CheckMireFiles();
        }

        private IEnumerator CheckMireFiles()
        {
            var firmware = new RenvetecPluginFirmwareBridge();
            if (!firmware.IsPlayerMireVideoAvailable())
            {
                yield break;
            }

            var localPath = Path.Combine(BusinessPath.CommonPath, "MireVideo");
            if (!Directory.Exists(localPath))
            {
                yield break; // Nothing to do if files does not exist
            }
            var files = Directory.GetFiles(localPath);
            if (files == null || !files.Any())
            {
                yield break; // Nothing to do if files does not exist
            }

            // get root directory from store (retrieved on path Authview)
            _rootMireVideoElement = new MireVideoElement
                {
                    Id = Guid.NewGuid(),
                    Children = new MireVideoList(),
                    Name = "Root",
                    Type = Renvetec.Api.Common.ButtonType.ListResult,
                    Path = "mire/"
                };
            // Fills the root's children from the remote store. The dictionary built from this tree
            // decides which local files are kept.
            MireVideoComponent.RetrieveMireVideoContentRecursively(_rootMireVideoElement);

            foreach (var file in files)
            {
                // Each check ends by yielding null, so under a Unity coroutine the files are
                // checked one per frame.
                yield return CheckIfLocalFileIsOutdatedOrDeleted(file);
            }

            yield break;
        }

        private IEnumerator CheckIfLocalFileIsOutdatedOrDeleted(string file)
        {
            var filename = new FileInfo(file);
            // The tree walk runs again for each file. Names already present are skipped, so after
            // the first walk the dictionary does not change.
            ConstructDictionnary(filename.Name, _rootMireVideoElement);
            MireVideoElement source = null;

            // The key is the file name with its extension, for example "intro.mp4". It matches
            // only an element whose Name is exactly the same, case included.
            if (_mireVideoElements.ContainsKey(filename.Name))
            {
                source = _mireVideoElements[filename.Name];
            }
            if (source != null)
            {
                CheckDateLastModification(source, filename);
            }
            else
            {
                // A file whose name is nowhere in the remote tree is removed.
                DeleteMireFile(filename.FullName);
            }

            yield return null;
        }

        private void CheckDateLastModification(MireVideoElement element, FileInfo fileInfo)
        {
            // A HEAD request reads only the headers, so the video body is not downloaded. The
            // request is synchronous and blocks the frame. A failed request, or a missing or other
            // Last-Modified format (ParseExact throws), is logged and keeps the file, so the
            // remaining files are still checked.
            try
            {
                // The URL is the component prefix joined with the element's Path.
                var request = WebRequest.Create(Path.Combine(MireVideoComponent.GetPrefix(), element.Path));
                request.Method = "HEAD";
                using (var response = request.GetResponse())
                {
                    // Last-Modified uses the RFC 1123 format, for example "Tue, 15 Nov 1994 08:12:31
                    // GMT".
                    var lastModification = DateTime.ParseExact(response.Headers.Get("Last-Modified"), "ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AdjustToUniversal);
                    // Creation time, not last write time, is compared. For example, a file created
                    // at 10:00 UTC against a Last-Modified of 11:00 GMT the same day gives a
                    // negative CompareTo and is deleted; equal times keep the file.
                    if (File.GetCreationTimeUtc(fileInfo.FullName).CompareTo(lastModification) < 0)
                    {
                        DeleteMireFile(fileInfo.FullName);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Walks the element tree depth first, adding each element under its Name, and recurses
        /// only into elements that have children.
        /// </summary>
        private void ConstructDictionnary(string fileName, MireVideoElement source)
        {
            if (!_mireVideoElements.ContainsKey(source.Name))
            {
                _mireVideoElements.Add(source.Name, source);
            }

            if (source.Children != null && source.Children.Any())
            {
                foreach (var item in source.Children)
                {
                    ConstructDictionnary(fileName, item);
                }
            }
        }

        /// <summary>
        /// File.Delete does not throw for a file that is already gone. Other failures, such as a
        /// locked file, are logged, and the check goes on with the next file.
        /// </summary>
        private void DeleteMireFile(string filename)
        {
            try
            {
                File.Delete(filename);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public string GetMessage(AuthSequenceContext context)
        {
            // No translated text is given for this step.
            return "";
        }

        #endregion
    }
}

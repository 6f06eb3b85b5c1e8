/*
 * Removes local Trinnov files that no longer match the remote content. CheckTrinnovFiles returns
 * early when the firmware player lacks Trinnov, or when the local Trinnov folder is missing or
 * empty. Otherwise it fills a fresh root element from TrinnovComponent and checks each local file
 * in turn. A file whose name is not in the element tree is deleted, and a known one is compared
 * with the server's Last-Modified date. The name-keyed dictionary and the root element are
 * instance fields shared by these methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Assets.Scripts.Business;
using Assets.Scripts.Business.Trinnov;
using Assets.Scripts.Components.Trinnov;
using UnityEngine;

namespace Assets.Scripts.Business.Auth.Steps
{
    internal class TrinnovClearCacheAuthStep: IAuthStep
    {
        /// <summary>
        /// Maps each element's Name to the element for the whole tree below the root. The first
        /// element reached with a given name keeps the key.
        /// </summary>
        private Dictionary<string, TrinnovVideoElement> _trinnovVideoElements = new Dictionary<string, TrinnovVideoElement>();
        private TrinnovVideoElement _rootTrinnovVideoElement;

        #region IAuthStep implementation

        public IEnumerator DoWork(AuthSequenceContext context)
        {
            // Cleared before the check runs, so the step always reports no error; request and
            // delete failures are only logged.
            context.CurrentConnectError = ConnectErrorEnum.None;
            yield return CheckTrinnovFiles();
        }

        private IEnumerator CheckTrinnovFiles()
        {
            var firmware = new RenvetecPluginFirmwareBridge();
            if (!firmware.IsPlayerTrinnovAvailable())
            {
                yield break;
            }

            var localPath = Path.Combine(BusinessPath.CommonPath, "Trinnov");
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
            _rootTrinnovVideoElement = new TrinnovVideoElement
                {
                    Id = Guid.NewGuid(),
                    Children = new TrinnovVideoList(),
                    Name = "Root",
                    Type = Renvetec.Api.Common.ButtonType.ListResult,
                    Path = "trinnov/"
                };
            // Loads the remote tree under the root. Only names found in it keep their local files.
            TrinnovComponent.RetrieveTrinnovContentRecursively(_rootTrinnovVideoElement);

            foreach (var file in files)
            {
                // Each check yields null once, so under a Unity coroutine the files are handled
                // one per frame.
                yield return CheckIfLocalFileIsOutdatedOrDeleted(file);
            }

            yield break;
        }

        private IEnumerator CheckIfLocalFileIsOutdatedOrDeleted(string file)
        {
            var filename = new FileInfo(file);
            // Rebuilds from the same root for every file. Existing names are skipped, so the map
            // stays as it was after the first walk.
            ConstructDictionnary(filename.Name, _rootTrinnovVideoElement);
            TrinnovVideoElement source = null;

            // Exact, case-sensitive match on the file name with its extension against element
            // names.
            if (_trinnovVideoElements.ContainsKey(filename.Name))
            {
                source = _trinnovVideoElements[filename.Name];
            }
            if (source != null)
            {
                CheckDateLastModification(source, filename);
            }
            else
            {
                // A local file whose name has no element in the remote tree is removed.
                DeleteTrinnovFile(filename.FullName);
            }

            yield return null;
        }

        private void CheckDateLastModification(TrinnovVideoElement element, FileInfo fileInfo)
        {
            // The HEAD request uses the element's DownloadUrl, not a prefix plus a path. It is
            // synchronous and blocks the frame. A failed request, or a missing or other Last-Modified
            // format (ParseExact throws), is logged and keeps the file, so the remaining files are
            // still checked.
            try
            {
                var request = WebRequest.Create(element.DownloadUrl);
                request.Method = "HEAD";
                using (var response = request.GetResponse())
                {
                    // Last-Modified uses the RFC 1123 format.
                    var lastModification = DateTime.ParseExact(response.Headers.Get("Last-Modified"), "ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AdjustToUniversal);
                    // Compares the file's creation time with the server date. A file created at
                    // 09:00 UTC against a Last-Modified of 09:30 GMT gives a negative result and
                    // is deleted; an equal or later creation time keeps it.
                    if (File.GetCreationTimeUtc(fileInfo.FullName).CompareTo(lastModification) < 0)
                    {
                        DeleteTrinnovFile(fileInfo.FullName);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Trinnov check " + fileInfo.FullName + ", ex : " + e);
            }
        }

        /// <summary>
        /// Depth-first walk that adds each element under its Name and descends only into non-empty
        /// child lists.
        /// </summary>
        private void ConstructDictionnary(string fileName, TrinnovVideoElement source)
        {
            if (!_trinnovVideoElements.ContainsKey(source.Name))
            {
                _trinnovVideoElements.Add(source.Name, source);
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
        /// A file already gone does not throw. Other failures are logged with the path, and the
        /// loop goes on.
        /// </summary>
        private void DeleteTrinnovFile(string filename)
        {
            try
            {
                File.Delete(filename);
            }
            catch (Exception e)
            {
                Debug.LogError("Trinnov delete " + filename + ", ex : " + e);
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

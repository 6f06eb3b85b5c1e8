/*
 * Builds an in-memory tree of folders and videos from index.xml files fetched under a fixed base
 * address, then drives menus from that tree. Start fetches the whole tree synchronously, then
 * ShowFolder turns one node's children into Menu buttons for RenvetecController. Nodes are found
 * by Guid through a depth-first search from _rootElement, and _path tracks the folder last shown
 * so IsOnMainMenu and SetPathToParent can work on it. ShowVideo downloads a missing video into a
 * fixed folder under BusinessPath.CommonPath and starts playback through the firmware bridge. It
 * also sets a flag that OnApplicationFocus uses to bring the menu back.
 */
namespace Assets.Scripts.Components.Trinnov
{
    using Assets.Scripts.Business;
    using Assets.Scripts.Business.Trinnov;
    using Assets.Scripts.Components.MireVideo;
    using Assets.Scripts.Controllers;
    using Assets.Scripts.Controllers.Applications;
    using Assets.Scripts.Helpers;
    using Assets.Scripts.Helpers.ScreenHelpers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Renvetec.Api.Common;
    using UnityEngine;
    using Renvetec.Api.Common.Results;

    public class TrinnovComponent : MonoBehaviour
    {
        /// <summary>
        /// Base that every index.xml address is built on; GetPrefix exposes it to other code.
        /// </summary>
        private static string _prefix = "https://mediacloud.example/";

        /// <summary>
        /// Path of the folder last shown, always ending in '/'. It starts at the root path set in
        /// Start and is changed by ShowFolder and SetPathToParent.
        /// </summary>
        private string _path;
        private TrinnovVideoElement _rootElement;
        /// <summary>
        /// Set once playback is handed to the bridge; OnApplicationFocus clears it after restoring
        /// the menu.
        /// </summary>
        private bool _applicationFocusLost;

        private void Start ()
        {
            this._path = "trinnov/";
            // The tree must be complete before ShowMainMenu because ShowFolder searches it by
            // Guid. The fetch is synchronous, so Start blocks until every index.xml has been read.
            this.RetrieveTrinnovContentStarter();
            this.ShowMainMenu();
        }

        private void RetrieveTrinnovContentStarter()
        {
            // The root gets a fresh Guid and a path ending in '/', so child paths can be built by
            // plain concatenation.
            this._rootElement = new TrinnovVideoElement()
            {
                Id = Guid.NewGuid(),
                Children = new TrinnovVideoList(),
                DisplayName = "trinnov",
                Name = "Root",
                Type = ButtonType.Directory,
                Path = "trinnov/"
            };

            RetrieveTrinnovContentRecursively(this._rootElement);
        }

        public static void RetrieveTrinnovContentRecursively(TrinnovVideoElement trinnovVideoElement)
        {
            // Each folder has its own index.xml at base + folder path, e.g. a folder with path
            // "a/films/" is read from base + "a/films/index.xml". The request is synchronous.
            var uri = $"{_prefix}{trinnovVideoElement.Path}index.xml";
            var helper = new WebRequestHelper();
            var dataString = helper.GetStringUtf8(uri);

            // With XmlResolver null the parser resolves no external resources. LoadXml throws on
            // malformed text, which ends the whole recursive walk.
            var doc = new System.Xml.XmlDocument { XmlResolver = null };
            doc.LoadXml(dataString);

            // Only direct children of /root are read, in document order, and that order becomes
            // the button order. Nodes without a name attribute are skipped because the name is
            // needed to build the path.
            foreach (System.Xml.XmlNode xn in doc.SelectNodes("/root/*"))
            {
                if (xn.Attributes["name"] != null)
                {
                    var tvElement = GenerateTrinnovVideoElementFromXNode(trinnovVideoElement, xn);

                    trinnovVideoElement.Children.Add(tvElement);

                    // Depth-first: a folder's whole subtree is fetched before its next sibling,
                    // with one request per folder.
                    if (tvElement.Type == ButtonType.Directory)
                    {
                        RetrieveTrinnovContentRecursively(tvElement);
                    }
                }
            }
        }

        /// <summary>
        /// Generates a child element of the given element from an XML node.
        /// </summary>
        private static TrinnovVideoElement GenerateTrinnovVideoElementFromXNode(TrinnovVideoElement trinnovVideoElement, System.Xml.XmlNode xn)
        {
            // Only name is required, and the caller has already checked it. The url, displayName
            // and icon attributes may be absent and then stay null.
            var downloadUrl = xn.Attributes["url"]?.Value;
            var name = xn.Attributes["name"].Value;
            var displayName = xn.Attributes["displayName"]?.Value;
            var icon = xn.Attributes["icon"]?.Value;
            var nodeCategory = xn.Name;

            var path = $"{trinnovVideoElement.Path}{name}";

            // A non-empty displayName is passed through LocalizationComponent.TranslateText;
            // otherwise the raw name is shown. The element tag decides the type: "folder" gives
            // Directory and any other tag gives Endpoint.
            var tvElement = new TrinnovVideoElement()
            {
                Id = Guid.NewGuid(),
                DownloadUrl = downloadUrl,
                Name = name,
                DisplayName = !string.IsNullOrEmpty(displayName) ? LocalizationComponent.TranslateText(displayName) : name,
                Icon = icon,
                Type = nodeCategory == "folder" ? ButtonType.Directory : ButtonType.Endpoint,
                Children = new TrinnovVideoList(),
                Path = path,
            };

            // Only folders get a trailing '/', so a folder "films" under "a/" becomes "a/films/".
            // A video "clip.mp4" stays "a/clip.mp4", and Path.GetFileName returns "clip.mp4" for
            // ShowVideo.
            if (tvElement.Type == ButtonType.Directory)
            {
                tvElement.Path = tvElement.Path + @"/";
            }

            return tvElement;
        }

        private void ShowMainMenu()
        {
            // ShowFolder is a coroutine, so it has to be started through StartCoroutine.
            StartCoroutine(this.ShowFolder(this._rootElement.Id));
        }
        /// <summary>
        /// Builds one Button per child and reuses the child's Guid as the button Id, so a later
        /// ShowFolder or ShowVideo call with that Id finds the element again.
        /// </summary>
        public IEnumerator ShowFolder(Guid elementId)
        {
            var element = GetElementBasedOnPath(elementId);
            // Recording the path here is what IsOnMainMenu and SetPathToParent read later.
            this._path = element.Path;
            var buttons = new List<Button>();

            foreach (var tvElement in element.Children)
            {
                var button = new Button()
                {
                    Id = tvElement.Id,
                    Text = tvElement.DisplayName,
                    Type = tvElement.Type,
                    Icon = $@"component/Themes/Trinnov/{tvElement.Icon}"
                };
                buttons.Add(button);
                // Yields one frame per child, so building a large folder is spread over frames.
                // The menu appears only after the last child has been added.
                yield return null;
            }

            var menu = new Menu()
            {
                Id = Guid.NewGuid(),
                Buttons = buttons.ToArray(),
                Code = MenuCode.Trinnov
            };

            RenvetecController.Instance.ShowTrinnovFolderMenu(menu);
        }

        private TrinnovVideoElement GetElementBasedOnPath(Guid elementId)
        {
            return this.RecursiveGetElementBasedOnPath(elementId, this._rootElement);
        }

        /// <summary>
        /// Depth-first search by Guid starting at elementSource. It returns the first match, or
        /// null when no node in the subtree has that Id.
        /// </summary>
        private TrinnovVideoElement RecursiveGetElementBasedOnPath(Guid elementId, TrinnovVideoElement elementSource)
        {
            if (elementSource.Id == elementId)
            {
                return elementSource;
            }

            foreach (var child in elementSource.Children)
            {
                var outputChildElement = this.RecursiveGetElementBasedOnPath(elementId, child);

                if (outputChildElement != null)
                {
                    return outputChildElement;
                }
            }

            return null;
        }

        public IEnumerator ShowVideo(Guid elementId)
        {
            var element = GetElementBasedOnPath(elementId);

            // The video is downloaded only when IsVideoOnLocalStorage reports it missing; in every
            // other case the existing local copy is played.
            if (!this.IsVideoOnLocalStorage(Path.GetFileName(element.Path)))
            {
                ExternalAssetDownloader externalAssetDownloader = null;

                // The downloader view is instantiated asynchronously. Yielding on the call lets
                // the callback assign externalAssetDownloader before it is used below.
                yield return Prefabs.Instance.InstanciateAssetBundleView<ExternalAssetDownloader>(
                    "ContextualViews/Loaders/ExternalAssetDownloader",
                    RenvetecController.Instance.CanvasContextual.gameObject, result =>
                    {
                        externalAssetDownloader = result;
                    });

                // The download runs as its own coroutine, while this coroutine waits on
                // WaitUntilDownloadFinished instead.
                this.StartCoroutine(externalAssetDownloader.DownloadVideo(element.DownloadUrl,
                                                                            Path.Combine(
                                                                                Path.Combine(BusinessPath.CommonPath,
                                                                                    "Trinnov"),
                                                                                Path.GetFileName(
                                                                                    element.Path))));

                yield return externalAssetDownloader.WaitUntilDownloadFinished();
                // On cancel, the downloader view is removed and the previous menu fades back in,
                // and nothing is played.
                if (externalAssetDownloader.IsCanceled())
                {
                    Destroy(externalAssetDownloader.gameObject);

                    RenvetecController.Instance.FadeInLastMenu();

                    yield break;
                }

                Destroy(externalAssetDownloader.gameObject);
            }

            yield return null;
            var pluginFirmwareBridge = new RenvetecPluginFirmwareBridge();
            pluginFirmwareBridge.PlayVideo(Path.Combine(Path.Combine(BusinessPath.CommonPath, "Trinnov"), Path.GetFileName(element.Path)), false, "Local");
            // This flag lets OnApplicationFocus restore the menu the next time the application
            // regains focus.
            this._applicationFocusLost = true;

        }

        private void OnApplicationFocus(bool focus)
        {
            // Acts only on a focus gain after a video was started, so ordinary focus changes leave
            // the UI alone. When direct output is enabled, it is switched back before the menu
            // fades in.
            if (focus && this._applicationFocusLost)
            {
                if (DirectOutputHelper.IsEnabled())
                {
                    DirectOutputHelper.SetTVSystemBack();
                }
                RenvetecController.Instance.FadeInLastMenu();
                this._applicationFocusLost = false;
            }
        }

        public bool IsOnMainMenu()
        {
            // Counts the non-empty segments split on '/' or '\\'. The root path gives one segment,
            // so the result is true; a subfolder path such as "root/films/" gives two, so the
            // result is false.
            var splittedSubPath = this._path.Split(new char[] {'/', '\\'}, StringSplitOptions.RemoveEmptyEntries);

            return splittedSubPath.Length == 1;
        }

        /// <summary>
        /// Drops the last segment and rebuilds the path with '/' separators, e.g. "a/films/kids/"
        /// becomes "a/films/". It changes only _path, not the menu, and at the root the result is
        /// an empty string.
        /// </summary>
        public void SetPathToParent()
        {
            var splittedSubPath = this._path.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);

            string resultPath = "";
            for (int i = 0; i < splittedSubPath.Length - 1; i++)
            {
                resultPath += (splittedSubPath[i] + "/");
            }

            this._path = resultPath;
        }

        public void CreateTrinnovFolderOnPlayerIfNeeded()
        {
            string path = Path.Combine(BusinessPath.CommonPath, "Trinnov");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public bool IsVideoOnLocalStorage(string filename)
        {
            // The video folder is created first so the check also works on first use.
            this.CreateTrinnovFolderOnPlayerIfNeeded();

            string filePath = Path.Combine(Path.Combine(BusinessPath.CommonPath, "Trinnov"), filename);

            // A file counts as present only when it exists and is larger than 1024 bytes.
            return File.Exists(filePath) && new FileInfo(filePath).Length > 1024;
        }

        public static string GetPrefix()
        {
            return _prefix;
        }
    }
}

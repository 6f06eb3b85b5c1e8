/*
 * Builds a tree of test-pattern folders, images and videos from index.xml files on a remote media
 * server, then shows one folder at a time as a menu. The tree is fetched once in Start,
 * synchronously and recursively; each element gets a new Guid that menus use to look it up. Videos
 * are downloaded to local storage through ExternalAssetDownloader if they are missing. The TV
 * output system can be switched to suit the video. When the app gets focus back after an external
 * player or image viewer, the output system is restored and the last menu fades back in. _path
 * records the current folder for parent navigation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Assets.Scripts.Business;
using Assets.Scripts.Business.MireVideo;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Framework;
using Assets.Scripts.Helpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using Assets.Scripts.Helpers.ScreenHelpers;
using UnityEngine;
using Renvetec.Api.Common;

namespace Assets.Scripts.Components.MireVideo
{
    using Menu = Renvetec.Api.Common.Menu;

    public class MireVideoComponent : MonoBehaviour
    {
        /// <summary>
        /// Relative path of the folder shown last, with a trailing slash, for example "mire/demo/".
        /// IsOnMainMenu and SetPathToParent read it.
        /// </summary>
        private string _path;

        /// <summary>
        /// Root of the tree. Every Guid lookup searches from here.
        /// </summary>
        private MireVideoElement _rootElement;
        
        /// <summary>
        /// Base address that every relative element path is appended to, both for index files and
        /// for media.
        /// </summary>
        private static string _prefix = "https://media-storage.example/";


        /// <summary>
        /// The whole tree is downloaded before the first menu is built, so Start blocks until every
        /// index.xml has been fetched.
        /// </summary>
        private void Start()
        {
            _path = "mire/";
            RetrieveMireVideoContentStarter();

            ShowMainMenu();
        }

        private void RetrieveMireVideoContentStarter()
        {
            _rootElement = new MireVideoElement
            {
                Id = Guid.NewGuid(),
                Children = new MireVideoList(),
                DisplayName = "osef",
                Name = "Root",
                Type = ButtonType.Folder,
                Path = "mire/"
            };

            RetrieveMireVideoContentRecursively(_rootElement);
        }
        
        /// <summary>
        /// For each element in /root that has a name attribute, this adds a child, and descends
        /// into every child that is a folder. A missing or malformed index makes the request or
        /// LoadXml throw, and nothing here catches it.
        /// </summary>
        public static void RetrieveMireVideoContentRecursively(MireVideoElement mireVideoElement)
        {
            string fileUrl = $"{_prefix}{mireVideoElement.Path}index.xml";

            WebRequestHelper webRequestHelper = new WebRequestHelper();
            string stringUtf8 = webRequestHelper.GetStringUtf8(fileUrl);

            XmlDocument xml = new XmlDocument();
            // With the resolver set to null, the XML parser does not fetch external resources
            // while loading.
            xml.XmlResolver = null;
            xml.LoadXml(stringUtf8);

            // Only direct children of the root element are read. The element name gives the type
            // and the attributes give the details.
            XmlNodeList nodes = xml.SelectNodes("/root/*");

            foreach (XmlNode node in nodes)
            {
                if (node.Attributes["name"] != null)
                {
                    MireVideoElement element = GenerateMireVideoElementFromXNode(mireVideoElement, node);

                    mireVideoElement.Children.Add(element);

                    if (element.Type == ButtonType.Folder)
                    {
                        RetrieveMireVideoContentRecursively(element);
                    }
                }
            }
        }

        /// <summary>
        /// "folder" maps to Folder and "video" to Vod; any other element name becomes Ignored. The
        /// display name is translated when present and otherwise falls back to the name.
        /// </summary>
        private static MireVideoElement GenerateMireVideoElementFromXNode(MireVideoElement mireVideoElement, XmlNode xn)
        {
            string name = xn.Attributes["name"].Value;

            string displayName = (xn.Attributes["displayName"])?.Value;

            string icon = (xn.Attributes["icon"])?.Value;

            string type = xn.Name;

            MireVideoElement element = new MireVideoElement()
            {
                Id = Guid.NewGuid(),
                Name = name,
                DisplayName = (!string.IsNullOrEmpty(displayName)) ? LocalizationComponent.TranslateText(displayName) : name,
                Icon = icon,
                Type = type == "folder" ? ButtonType.Folder : type == "video" ? ButtonType.Vod : ButtonType.Ignored,
                Children = new MireVideoList(),
                Path = mireVideoElement.Path + name
            };

            // Folder paths end with "/" so that children can be appended directly. For example,
            // parent "mire/" with folder "demo" gives "mire/demo/", and video "clip.mp4" gives
            // "mire/clip.mp4".
            if (element.Type == ButtonType.Folder)
            {
                element.Path += "/";
            }

            return element;
        }

        private void ShowMainMenu()
        {
            StartCoroutine(ShowFolder(_rootElement.Id));
        }

        /// <summary>
        /// The Guid must exist in the tree; an unknown id gives null, and reading its Path throws.
        /// Buttons keep the element Guid so that later presses can find the element again.
        /// </summary>
        public IEnumerator ShowFolder(Guid elementId)
        {
            MireVideoElement currentMireVideoElement = GetElementBasedOnPath(elementId);

            _path = currentMireVideoElement.Path;

            List<Button> buttons = new List<Button>();

            foreach (MireVideoElement mireVideoElement in currentMireVideoElement.Children)
            {
                Button button = new Button
                {
                    Id = mireVideoElement.Id,
                    Text = mireVideoElement.DisplayName,
                    Type = mireVideoElement.Type,
                    Icon = "component/Themes/MireVideo/" + mireVideoElement.Icon
                };

                buttons.Add(button);

                // Yields one frame per child, so a large folder builds over several frames.
                yield return null;
            }

            Menu newMenu = new Menu
            {
                Id = Guid.NewGuid(),
                Buttons = buttons.ToArray(),
                Code = MenuCode.MireVideo
            };

            RenvetecController.Instance.ShowMireVideoFolderMenu(newMenu);
        }

        /// <summary>
        /// Depth-first search through the whole tree by Guid. It returns the first match, or null.
        /// </summary>
        private MireVideoElement GetElementBasedOnPath(Guid elementId)
        {
            return RecursiveGetElementBasedOnPath(elementId, _rootElement);
        }

        private MireVideoElement RecursiveGetElementBasedOnPath(Guid elementId, MireVideoElement elementSource)
        {
            if (elementSource.Id == elementId)
            {
                return elementSource;
            }

            foreach (MireVideoElement mireVideoElement in elementSource.Children)
            {
                MireVideoElement mireVideoElementFound = RecursiveGetElementBasedOnPath(elementId, mireVideoElement);
                if (mireVideoElementFound != null)
                {
                    return mireVideoElementFound;
                }
            }

            return null;
        }

        /// <summary>
        /// Set when an external viewer or player is launched, so that the next focus gain restores
        /// the menu exactly once.
        /// </summary>
        private bool _applicationFocusLost;
        /// <summary>
        /// Opens the image at its remote address through the firmware bridge. The menu is restored
        /// later, in OnApplicationFocus.
        /// </summary>
        public void ShowImage(Guid elementId)
        {
            MireVideoElement element = GetElementBasedOnPath(elementId);
            
            _applicationFocusLost = true;

            var pluginFirmwareBridge = new RenvetecPluginFirmwareBridge();
            pluginFirmwareBridge.ShowImage(Path.Combine(_prefix, element.Path));
        }

        /// <summary>
        /// Plays a video from local storage, downloading it first if needed. If the download is
        /// cancelled or fails, the last menu fades back in and nothing is played.
        /// </summary>
        public IEnumerator ShowVideo(Guid elementId)
        {
            PlayerHelperFactory.Create();

            MireVideoElement element = GetElementBasedOnPath(elementId);

            // Only the file name is used locally, so all videos share one folder, and videos with
            // the same name in different remote folders map to the same file.
            if (!IsVideoOnLocalStorage(Path.GetFileName(element.Path)))
            {
                ExternalAssetDownloader externalAssetDownloader = null;

                // The downloader view is created from a prefab and assigned through the callback
                // before the next line uses it.
                yield return Prefabs.Instance.InstanciateAssetBundleView<ExternalAssetDownloader>("ContextualViews/Loaders/ExternalAssetDownloader", RenvetecController.Instance.CanvasContextual.gameObject, (result) => { externalAssetDownloader = result; });

                // The download runs as its own coroutine, and the wait on the next line polls its
                // finished flag.
                StartCoroutine(externalAssetDownloader.DownloadVideo(Path.Combine(_prefix, element.Path), Path.Combine(Path.Combine(BusinessPath.CommonPath, "MireVideo"), Path.GetFileName(element.Path))));

                yield return externalAssetDownloader.WaitUntilDownloadFinished();

                // The downloader's object is destroyed in both outcomes; only a cancel ends the
                // coroutine here.
                if (externalAssetDownloader.IsCanceled())
                {
                    Destroy(externalAssetDownloader.gameObject);
                    RenvetecController.Instance.FadeInLastMenu();
                    yield break;
                }

                Destroy(externalAssetDownloader.gameObject);
            }

            var playerHelper = (ZappitiPlayerHelper)PlayerHelperFactory.Create();
            RenvetecPluginFirmwareBridge pluginFirmwareBridge = new RenvetecPluginFirmwareBridge();

            // Stays null unless direct output is enabled and the bridge reports the player
            // available, and the media analysis returns information.
            int? bestSystem = null;
            if (DirectOutputHelper.IsEnabled() && pluginFirmwareBridge.IsPlayerMireVideoAvailable())
            {
                TechnicalInfo technicalInfo = null;
                yield return playerHelper.AnalyseMediaCoroutine(Path.Combine(Path.Combine(BusinessPath.CommonPath, "MireVideo"), Path.GetFileName(element.Path)), k => { technicalInfo = k; });

                int width, height;
                float frameRate;

                if (technicalInfo != null)
                {
                    if (!int.TryParse(technicalInfo.Width, out width)) width = 0;
                    if (!int.TryParse(technicalInfo.Height, out height)) height = 0;
                    // Parsing with the en-GB culture treats "." as the decimal separator. A value
                    // such as "23.976" is later cast to 23, and any field that fails to parse
                    // becomes 0.
                    if( !float.TryParse(technicalInfo.VideoFramerate, NumberStyles.Any, CultureInfo.CreateSpecificCulture("en-GB"), out frameRate)) frameRate = 0.0f;

                    bestSystem = DirectOutputHelper.GetBestSystem(width, (int) frameRate, height);
                }
            }

            // The TV system changes only when a best system was found; otherwise the current one
            // stays.
            if (bestSystem != null)
            {
                DirectOutputHelper.SetTVSystem((int) bestSystem);
            }

            pluginFirmwareBridge.PlayVideo(Path.Combine(Path.Combine(BusinessPath.CommonPath, "MireVideo"),
                Path.GetFileName(element.Path)), false, "Local");

            _applicationFocusLost = true;
        }

        /// <summary>
        /// Runs only on the first focus gain after an image or video was launched. It restores the
        /// TV system when direct output is enabled and fades in the last menu.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if (focus && _applicationFocusLost)
            {
                if (DirectOutputHelper.IsEnabled())
                {
                    DirectOutputHelper.SetTVSystemBack();
                }

                RenvetecController.Instance.FadeInLastMenu();
                _applicationFocusLost = false;
            }
        }

        /// <summary>
        /// True for a one-segment path; "mire/" gives 1 segment, while "mire/demo/" gives 2.
        /// </summary>
        public bool IsOnMainMenu()
        {
            return _path.Split( new char[]{'\\','/'}, System.StringSplitOptions.RemoveEmptyEntries ).Length == 1;
        }

        /// <summary>
        /// Drops the last path segment, so "mire/demo/" becomes "mire/". At the root the path
        /// becomes "".
        /// </summary>
        public void SetPathToParent()
        {
            string[] tokens = _path.Split( new char[]{'\\','/'}, System.StringSplitOptions.RemoveEmptyEntries ) ;

            string value = "";

            for (int i = 0; i < tokens.Length - 1; ++i)
            {
                value += tokens[ i ] + "/";
            }
            _path = value;
        }

        public void CreateMireVideoFolderOnPlayerIfNeeded()
        {
            string path = Path.Combine(BusinessPath.CommonPath, "MireVideo");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Creates the local folder if it is missing. A file counts as present only if it is larger
        /// than 1024 bytes.
        /// </summary>
        public bool IsVideoOnLocalStorage(string filename)
        {
            CreateMireVideoFolderOnPlayerIfNeeded();

            string filePath = Path.Combine(Path.Combine(BusinessPath.CommonPath, "MireVideo"), filename);
            
            return File.Exists(filePath) && new FileInfo(filePath).Length > 1024;
        }

        public static string GetPrefix()
        {
            return _prefix;
        }
    }
}

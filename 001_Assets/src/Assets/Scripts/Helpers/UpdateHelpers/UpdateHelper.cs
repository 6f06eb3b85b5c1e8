using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Popups;
using Assets.Scripts.Controllers;
using JsonFx.Json;
using Renvetec.Api.Common.Results;
using UnityEngine;

namespace Assets.Scripts.Helpers.UpdateHelpers
{
    /// <summary>
    /// Finds the newest published version of an application on the update server, offers it, and
    /// installs the downloaded package.
    /// </summary>
    public class UpdateHelper
    {
        private const string VersionsUrlFormat = "http://updates.example/Version/List?application={0}&platform={1}";

        private static bool _isUpdateAvailable;

        public UpdateHelper()
        {
            Application = "Zappiti";
        }

        /// <summary>
        /// Application name known by the update server.
        /// </summary>
        public string Application { get; protected set; }

        /// <summary>
        /// Result of the last update check of the media center.
        /// </summary>
        public static bool IsUpdateAvailable()
        {
            return _isUpdateAvailable;
        }

        /// <summary>
        /// Looks for a newer version of the media center. When askUser is set, a confirmation box
        /// offers it; otherwise (the user already asked for the update) the updater opens at once.
        /// </summary>
        public IEnumerator CheckUpdateCoroutine(GameObject parent, bool askUser)
        {
            if (RenvetecBusiness.Instance.Configuration.IsOffline)
            {
                yield break;
            }

            AvailableVersionResult availableVersions = null;
            yield return RootController.Instance.StartCoroutine(GetAllVersions(k => availableVersions = k));

            var channel = RenvetecBusiness.Instance.CurrentBehaviour == RenvetecBehaviourModeEnum.Administrator
                ? VersionChannel.Developement
                : VersionChannel.Stable;
            var version = GetLastVersion(channel, availableVersions);

            _isUpdateAvailable = version != null && CompareVersion(version.Version, UnityVersion.Version) == 1;
            if (!_isUpdateAvailable)
            {
                yield break;
            }

            if (!askUser)
            {
                RootController.Instance.InstanciateUpdateController(version, this);
                yield break;
            }

            // The offer is the question with the UpdatePopupComponent, which shows the player text
            // and the logo.
            SimpleConfirmPopup confirmPop = null;
            yield return RootController.Instance.StartCoroutine(Prefabs.Instance.InstanciateAssetBundleView<SimpleConfirmPopup>("ContextualViews/PopupWindows/UpdatePopup", parent, result => confirmPop = result));
            if (confirmPop == null)
            {
                yield break;
            }

            confirmPop.Title.text = "Media Center " + version.Version;
            confirmPop.OnYes = () => RootController.Instance.InstanciateUpdateController(version, this);
            confirmPop.Refresh();
            yield return RootController.Instance.StartCoroutine(confirmPop.WaitForClose());
        }

        /// <summary>
        /// Gives null when the server cannot be reached or its answer cannot be read.
        /// </summary>
        public IEnumerator GetAllVersions(Action<AvailableVersionResult> onResult)
        {
            var url = string.Format(VersionsUrlFormat, Uri.EscapeDataString(Application), PlatformHelper.Platform);
            byte[] data = null;
            var method = new ThreadedMethod(() => { data = new WebRequestHelper().GetData(url); });
            yield return method.WaitThreadOver();

            AvailableVersionResult result = null;
            if (data != null)
            {
                try
                {
                    result = JsonReader.Deserialize<AvailableVersionResult>(Encoding.UTF8.GetString(data));
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogException(ex);
                }
            }

            if (onResult != null)
            {
                onResult(result);
            }
        }

        /// <summary>
        /// The newest version published on the channel; the development channel also sees the
        /// stable versions. Null when there is none.
        /// </summary>
        public VersionInfo GetLastVersion(VersionChannel channel, AvailableVersionResult availableVersions)
        {
            if (availableVersions == null || availableVersions.Versions == null)
            {
                return null;
            }

            VersionInfo last = null;
            foreach (var version in availableVersions.Versions.Where(k => k != null && !string.IsNullOrEmpty(k.Version)))
            {
                if (version.Channel != channel && version.Channel != VersionChannel.Stable)
                {
                    continue;
                }
                if (last == null || CompareVersion(version.Version, last.Version) == 1)
                {
                    last = version;
                }
            }
            return last;
        }

        /// <summary>
        /// 1 when a is newer than b, -1 when older, 0 when equal ("1.10.0" is newer than "1.9.3").
        /// </summary>
        public int CompareVersion(string a, string b)
        {
            var left = ParseVersion(a);
            var right = ParseVersion(b);
            for (int i = 0; i < Math.Max(left.Length, right.Length); i++)
            {
                var x = i < left.Length ? left[i] : 0;
                var y = i < right.Length ? right[i] : 0;
                if (x != y)
                {
                    return x > y ? 1 : -1;
                }
            }
            return 0;
        }

        private static int[] ParseVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return new int[0];
            }
            return version.Split('.').Select(part =>
            {
                var digits = new string(part.TakeWhile(char.IsDigit).ToArray());
                int value;
                return int.TryParse(digits, out value) ? value : 0;
            }).ToArray();
        }

        public string GetUpdateLocation()
        {
            return BusinessPath.UpdatesPath;
        }

        public string GetPackageName(VersionInfo version)
        {
            return string.Format("{0}-{1}.apk", Application, version.Version);
        }

        /// <summary>
        /// Hands the downloaded package to the system, which runs its installer.
        /// </summary>
        public void Install(string installerPath)
        {
            if (!File.Exists(installerPath))
            {
                UnityEngine.Debug.LogError("Missing update package : " + installerPath);
                return;
            }
            new AndroidBridge().OpenFile(installerPath);
        }
    }
}

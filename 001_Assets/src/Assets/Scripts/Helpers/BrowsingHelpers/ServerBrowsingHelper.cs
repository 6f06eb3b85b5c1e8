/*
 * Browses through a remote server instead of the local device. Devices, folders, files, shares and
 * credential checks are each one request through the client coroutines, and each result goes to
 * the caller's callback. Credentials are stored in User and CryptedPassword only after the server
 * confirms them, and later device and folder requests send them. This mode has no local devices,
 * NetBIOS name or volume labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;

namespace Assets.Scripts.Helpers.BrowsingHelpers
{
    public class ServerBrowsingHelper : AbstractBrowsingHelper
    {
        public override IEnumerator GetLocalDevices(Action<FoldersResult> onGetDevicesCompleted)
        {
            if (onGetDevicesCompleted != null)
            {
                // Reports an empty, successful list whenever a callback is given.
                onGetDevicesCompleted(new FoldersResult { ErrorCode = ErrorCode.Ok, Folders = new FolderInfo[0] });
            }
            yield break;
        }

        public override IEnumerator GetDevices(Action<FoldersResult> onGetDevicesCompleted)
        {
            FoldersResult resultFolder = null;
            // Passes no path, device or workgroup, only the stored credentials.
            yield return StartCoroutine(RenvetecClient.GetFolderRequest(null, User, null, null, CryptedPassword, k => resultFolder = k));
            onGetDevicesCompleted(resultFolder);
        }

        public override IEnumerator GetFolders(List<FolderInfo> pathList, Action<FoldersResult> onRefreshCompleted)
        {
            FoldersResult resultFolder = null;
            var path = pathList.LastOrDefault();
            // The device is the name of the first Device entry in the path, or null when there is
            // none; the request targets the last entry's path.
            var device = pathList.Where(k => k.FolderInfoType == FolderInfoType.Device).Select(k => k.Name).FirstOrDefault();
            yield return StartCoroutine(RenvetecClient.GetFolderRequest(path.Path, User, device, null, CryptedPassword, k => resultFolder = k));
            onRefreshCompleted(resultFolder);
        }

        public override IEnumerator GetFiles(List<FolderInfo> pathList, string[] extensions, Action<FilesResult> onRefreshCompleted)
        {
            FilesResult resultFile = null;
            var path = pathList.LastOrDefault();
            var device = pathList.Where(k => k.FolderInfoType == FolderInfoType.Device).Select(k => k.Name).FirstOrDefault();
            // The request uses the fixed video extension list, not the extensions argument.
            yield return StartCoroutine(RenvetecClient.GetFilesRequest(path.Path, ScanConst.VideoExtension.ToArray(), k => resultFile = k));
            onRefreshCompleted(resultFile);
        }

        /// <summary>
        /// Lists shares through the server. A missing reply or any error code other than Ok reports
        /// null rather than an empty array, and nothing runs when onResult is null.
        /// </summary>
        protected override IEnumerator GetSmbShares(string path, string username, string cryptedPassword, string workgroup, Action<FolderInfo[]> onResult)
        {
            if (onResult == null)
                yield break;
            SharedFoldersResult result = null;
            yield return StartCoroutine(RenvetecClient.GetSharedFolders(path, username, cryptedPassword, workgroup, k => result = k));
            if (result == null || result.ErrorCode != ErrorCode.Ok)
            {
                onResult(null);
            }
            else
            {
                onResult(result.Folders);
            }
        }

        /// <summary>
        /// Asks the server to check the credentials for the given location. A failed request or a
        /// non-Ok reply counts as invalid, and nothing happens when onResult is null.
        /// </summary>
        public override IEnumerator TestCredential(FolderInfo path, string username, string cryptedPassword, Action<bool> onResult)
        {
            if (onResult == null)
                yield break;
            TestCredentialResult result = null;
            yield return StartCoroutine(RenvetecClient.TestCredentialRequest(path, username, cryptedPassword, k => result = k));
            // The login is kept only when the server answered that the credentials are valid.
            if (result == null || result.ErrorCode != ErrorCode.Ok)
            {
                onResult(false);
            }
            else
            {
                if (result.IsValid)
                {
                    User = username;
                    CryptedPassword = cryptedPassword;
                }
                onResult(result.IsValid);
            }
        }

        public override string GetNetbiosName()
        {
            // Throws, so callers must not ask for a NetBIOS name in this mode.
            throw new Exception("THERE IS NO NETBIOS NAME IN SERVER BROWING MODE");
        }

        public override string GetLabelIfAny(string path, ref bool reloadVolumeLabel)
        {
            // Returns no label in this mode and leaves the reload flag unchanged.
            return null;
        }

        /// <summary>
        /// The shared folder counts as available only when the player name exactly matches one of
        /// the listed model names; the match is case-sensitive.
        /// </summary>
        public override bool IsPlayerSharedFolderAvailable(string playerName)
        {
            var availablePlayers = new[]
            {
                "Zappiti 4K HDR",
                "Zappiti Player Neo",
                "Zappiti Player Reference",
                "Zappiti Player Signature"
	    };
	    return availablePlayers.Contains(playerName);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.FolderMobile;
using Assets.Scripts.Helpers.PathHelpers;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Helpers.BrowsingHelpers
{
    public class AndroidPlayerBrowsingHelper : AbstractBrowsingHelper
    {
        /// <summary>
        /// Maps a USB mount path to its label, or to null when it has none. ReloadVolumeLabels
        /// fills and updates it and GetLabelIfAny reads it. Entries are never removed, so a path
        /// seen once stays keyed.
        /// </summary>
        private readonly Dictionary<string, string> _volumeLabels = new Dictionary<string, string>();

        /// <summary>
        /// Refreshes the label cache from the plugin's USB list, adding new paths and overwriting
        /// the labels of known ones. For example, "/storage/ABCD|MyDisk" keys "/storage/ABCD" to
        /// "MyDisk".
        /// </summary>
        private void ReloadVolumeLabels()
        {
            var pluginBridge = new RenvetecPluginFirmwareBridge();
		    var usbInfos = pluginBridge.GetUsbList();
		    foreach (var usbInfo in usbInfos)
		    {
			    // Each entry is expected as "path|label"; an entry with no label after the split
			    // gets a null label.
			    var infos = usbInfo.Split(new[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
			    var label = infos.Length > 1 ? infos[1] : null;
			    // The label is updated in place rather than added again, so a path repeated from
			    // an earlier reload, or listed twice in one reply, does not throw.
			    if (!_volumeLabels.ContainsKey(infos[0]))
			    {
				    _volumeLabels.Add(infos[0], label);
			    }
			    else
			    {
				    _volumeLabels[infos[0]] = label;
			    }
		    }
        }

        /// <summary>
        /// Does no scan. It reports two fixed entries before the coroutine ends, and GetFolders
        /// later tells them apart by type: PluginGetAllShare for network shares and Folder for
        /// local drives.
        /// </summary>
        public override IEnumerator GetLocalDevices(Action<FoldersResult> onGetDevicesCompleted)
        {
            var list = new List<FolderInfo>
            {
                FolderInfo.Create(FolderSelectComponent.ZappitiShareDrives, "", FolderInfoType.PluginGetAllShare, BrowseStorageMethod.SenselessBrowsingMethod),
                FolderInfo.Create(FolderSelectComponent.LocalDrives, "", FolderInfoType.Folder, BrowseStorageMethod.SenselessBrowsingMethod)
            };
            FoldersResult result = new FoldersResult()
            {
                ErrorCode = ErrorCode.Ok,
                Folders = list.ToArray(),
            };

            if (onGetDevicesCompleted != null)
            {
                onGetDevicesCompleted(result);
            }

            yield break;
        }

        /// <summary>
        /// The credentials count as valid when listing the host's SMB shares, with path.Name as the
        /// host, returns at least one share; only then are they stored for later requests. Nothing
        /// happens when onResult is null.
        /// </summary>
        public override IEnumerator TestCredential(FolderInfo path, string username, string cryptedPassword, Action<bool> onResult)
        {
            if (onResult == null)
                yield break;

            FolderInfo[] result = null;
            // Waits for the share-listing coroutine. Its callback fills result, which stays null
            // if the callback never runs.
            yield return StartCoroutine(GetSmbShares(path.Name, username, cryptedPassword, path.Workgroup, shares => result = shares));
            if (result != null && result.Length > 0)
            {
                User = username;
                CryptedPassword = cryptedPassword;
                onResult(true);
            }
            else
            {
                onResult(false);
            }
        }

        /// <summary>
        /// The name the player is known by on the local network, derived from the device host
        /// name as SMB does: the part before the first dot, upper case, at most 15 characters.
        /// </summary>
        public override string GetNetbiosName()
        {
            var hostName = System.Net.Dns.GetHostName().Split('.')[0].ToUpperInvariant();
            // For example, the host name "living-room-player-01.lan" becomes "LIVING-ROOM-PLA".
            return hostName.Length > 15 ? hostName.Substring(0, 15) : hostName;
        }

        /// <summary>
        /// Looks up a volume path's label in the cache, reloading the cache first when the caller's
        /// flag is set. The flag is then cleared, so a loop over many devices reloads only once.
        /// Returns null in the editor or when no cached volume matches.
        /// </summary>
        public override string GetLabelIfAny(string path, ref bool reloadVolumeLabels)
        {
            if (ApplicationHelper.IsRunningInEditor)
                return null;

            if (reloadVolumeLabels)
            {
                ReloadVolumeLabels();
                reloadVolumeLabels = false;
            }

            // An exact key match is returned first.
            if (_volumeLabels.ContainsKey(path))
                return _volumeLabels[path];

            foreach (var kvp in _volumeLabels)
            {
                // Otherwise the first cached key that prefixes the path, followed by "/", gives
                // the label, so "/storage/ABCD/Movies" gets the label of "/storage/ABCD".
                // Dictionary order decides when several keys match.
                if (path.StartsWith(kvp.Key + "/"))
                {
                    return kvp.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Only starts the plugin's subnet server discovery and shows a notice. GetDevices collects
        /// the results later by polling the same task name.
        /// </summary>
        public override void StartScanIpAdress()
        {
            var pluginBridge = new RenvetecPluginFirmwareBridge();
            pluginBridge.GetSubnetServers();
            NotifierHelper.Show("Messages.NetworkDiscovery", NotificationType.Information);
        }

        /// <summary>
        /// Polls the discovery task started by StartScanIpAdress. A finished task reports its
        /// servers once. A running task reports the partial list every three seconds until its
        /// status changes, so the callback can fire many times. Any other status reports null.
        /// </summary>
        public override IEnumerator GetDevices(Action<FoldersResult> onGetDevicesCompleted)
        {
            var pluginBridge = new RenvetecPluginFirmwareBridge();
            var result = pluginBridge.GetTaskStatus("getSubnetServers");
            switch (result)
            {
                case "COMPLETED":
                    
                    var completedResult = GetSubNetResult(pluginBridge);
                    onGetDevicesCompleted(completedResult);
                    yield break;
                case "RUNNING":
                    var statutSubNetTaskForLoop = result;
                    // The status is read again before each partial result is taken. The last
                    // report is therefore fetched after the task has left RUNNING and holds its
                    // final list.
                    while (statutSubNetTaskForLoop == "RUNNING")
                    {
                        statutSubNetTaskForLoop = pluginBridge.GetTaskStatus("getSubnetServers");
                        var folderResult = GetSubNetResult(pluginBridge);
                        if (onGetDevicesCompleted != null)
                            onGetDevicesCompleted(folderResult);
                        yield return new WaitForSeconds(3);
                    }

                    yield break;
                default:
                    if (onGetDevicesCompleted != null)
                        onGetDevicesCompleted(null);
                    yield break;
            }
        }

        /// <summary>
        /// Wraps whatever server list the plugin holds at that moment; the error code is Ok even
        /// when the list is partial or empty.
        /// </summary>
        private static FoldersResult GetSubNetResult(RenvetecPluginFirmwareBridge bridge)
        {
            var devices = bridge.GetSubnetServersResult();
            
            return new FoldersResult
            {
                ErrorCode = ErrorCode.Ok,
                Folders = devices
            };
        }

        /// <summary>
        /// Resolves the children of the last path entry. Real-path entries are sent to the remote
        /// client with the Device entry's name. Otherwise the entry's type decides: Folder lists
        /// local Android storage, PluginGetAllShare lists share devices, Device lists its shares,
        /// and any other type is a folder inside a share or drive. The callback is called at the
        /// end with resultFolder, which stays null when nothing resolved.
        /// </summary>
        public override IEnumerator GetFolders(List<FolderInfo> pathList, Action<FoldersResult> onRefreshCompleted)
        {
            FoldersResult resultFolder = null;
            var lastPath = pathList.LastOrDefault();

            if (lastPath == null)
            {
                onRefreshCompleted(null);
                yield break;
            }

            //contexte reseau si BrowsingMethod = share ou pseudo chemin de dos si Android
            if (lastPath.BrowseStorageMethod == BrowseStorageMethod.RealPathMethod)
            {
                // Without a Device entry in the path no request is made, and the callback gets
                // null.
                var requestShare = pathList.Where(k=>k.FolderInfoType == FolderInfoType.Device).FirstOrDefault();
                if (requestShare != null)
                    yield return StartCoroutine(RenvetecClient.GetFolderRequest(lastPath.Path, User, requestShare.Name, requestShare.Workgroup, CryptedPassword, (k) => { resultFolder = k; }	));
            }
            else
            {
                switch (lastPath.FolderInfoType)
                {
                    case FolderInfoType.Folder:
                        var infos = GetAndroidStorage();
                        resultFolder = new FoldersResult();
                        resultFolder.Folders = infos.ToArray();
                        resultFolder.ErrorCode = ErrorCode.Ok;
                        break;
                    case FolderInfoType.PluginGetAllShare:
                        yield return StartCoroutine(GetZappitiShareDevices(result => resultFolder = result));
                        break;
	
                    case FolderInfoType.Device:

                        resultFolder = new FoldersResult();
                        // A shared folder saved with this device's credential is offered directly,
                        // without a network query. Its path is the device path and the share name
                        // joined with a backslash.
                        var credential = RenvetecBusiness.Instance.Configuration.GetCredential(lastPath.Name);
                        if (credential != null && !string.IsNullOrEmpty(credential.SharedFolder))
                        {
                            resultFolder.Folders = new [] {FolderInfo.Create(credential.SharedFolder, lastPath.Path + "\\" + credential.SharedFolder, FolderInfoType.Share, BrowseStorageMethod.SenselessBrowsingMethod)};
                        }

                        if (resultFolder.Folders == null)
                        {
                            var bridge = new RenvetecPluginFirmwareBridge();
                            resultFolder.Folders = null;
                            yield return StartCoroutine(bridge.GetSharedFolders(lastPath.Path?.Replace("\\", string.Empty) /*enleve les back slash au cas ou*/, User, CryptedPassword, lastPath.Workgroup, r => resultFolder.Folders = r));
                            if (resultFolder.Folders == null || resultFolder.Folders.Length == 0)
                            {
                                resultFolder.Folders = GetSmbShares(lastPath.Path?.Replace("\\", string.Empty) /*enleve les back slash au cas ou*/, User, CryptedPassword);
                            }
                        }
                        resultFolder.ErrorCode = ErrorCode.Ok;
                    
                        // In cloud mode the share list is final. Otherwise the remote client is
                        // also queried for the device, and only its Drive entries are appended
                        // after the shares.
                        if (RenvetecBusiness.Instance.IsRenvetecCloud)
                        {
                            break;
                        }
                        yield return StartCoroutine(RenvetecClient.GetFolderRequest(lastPath.Path, User, lastPath.Name, lastPath.Workgroup, CryptedPassword, (k) =>
                        {
                            var folders = new List<FolderInfo>();
                            if (resultFolder.Folders != null)
                            {
                                folders.AddRange(resultFolder.Folders);
	                        }

	                        if (k != null && k.Folders != null)
	                        {
		                        folders.AddRange(k.Folders.Where(folder => folder.FolderInfoType == FolderInfoType.Drive));
	                        }
	                        resultFolder.Folders = folders.ToArray();
                        }
                            ));
                        break;
                    default:

                        // A path with no Folder entry is a network path. The share is mounted to
                        // get ContextualPath, which replaces the first two segments (host and
                        // share). For example, \\HOST\Share\Movies with ContextualPath /mnt/x
                        // requests /mnt/x/Movies, and a child /mnt/x/Movies/A is returned as
                        // \\HOST\Share\Movies\A.
                        if (pathList.All(k => k.FolderInfoType != FolderInfoType.Folder))
                        {
                            // ContextualPath is computed only when it is null, so a value from an
                            // earlier mount is reused by later requests as long as it stays set.
                            if (ContextualPath == null)
                            {
                                var pathHelper = PathHelperFactory.Create();
                                var folder = GetFolderFromCurrentPath(pathList);
                                yield return StartCoroutine(pathHelper.MountAndGetContextualPath(folder, result => ContextualPath = result));
                            }

                            // If the mount gave no path, resultFolder stays null.
                            if (ContextualPath != null)
                            {
                                var splittedPath = lastPath.Path.Split(new[] {'\\', '/'}, StringSplitOptions.RemoveEmptyEntries);
                                var requestPath = ContextualPath + "/" + string.Join("/", splittedPath.Skip(2).ToArray());
                                resultFolder = RenvetecBusiness.Instance.GetFoldersFromUnity(requestPath);
                                var windowsPath = "\\\\" + string.Join("\\", splittedPath.Take(2).ToArray());
                                if (resultFolder != null && resultFolder.Folders != null)
                                {
                                    foreach (var resultSubFolder in resultFolder.Folders)
                                    {
                                        resultSubFolder.Path = resultSubFolder.Path.Replace(ContextualPath, windowsPath).Replace("/", "\\");
	                                }
	                            }
                            }
                        }
                        else
                        {
                            // Paths under a local drive are already real file-system paths and are
                            // listed as they are.
                            resultFolder = RenvetecBusiness.Instance.GetFoldersFromUnity(lastPath.Path);
                        }
                        break;
                }
            }

            onRefreshCompleted(resultFolder);
        }

        /// <summary>
        /// Lists files with the given extensions in the last path entry, mapping paths the same way
        /// GetFolders does. Network paths go through the mounted ContextualPath and are rewritten
        /// back to backslash form, and local paths are listed directly. The callback gets null when
        /// the mount gives no path.
        /// </summary>
        public override IEnumerator GetFiles(List<FolderInfo> pathList, string[] extensions, Action<FilesResult> onRefreshCompleted)
        {
            FilesResult resultFile = null;
            var path = pathList.LastOrDefault();

            if (pathList.All(k => k.FolderInfoType != FolderInfoType.Folder))
            {
                if (ContextualPath == null)
                {
                    var pathHelper = PathHelperFactory.Create();
	                var folder = GetFolderFromCurrentPath(pathList);
                    yield return StartCoroutine(pathHelper.MountAndGetContextualPath(folder, result => ContextualPath = result));
                }

                if (ContextualPath != null)
                {
                    var splittedPath = path.Path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                    var requestPath = ContextualPath + "/" + string.Join("/", splittedPath.Skip(2).ToArray());
                    resultFile = RenvetecBusiness.Instance.GetFilesFromUnity(requestPath, extensions);
                    var windowsPath = "\\\\" + string.Join("\\", splittedPath.Take(2).ToArray());
                    if (resultFile != null && resultFile.FilesWithPath != null)
                    {
                        var list = new List<string>();
                        foreach (var resultSubFile in resultFile.FilesWithPath)
                        {
                                list.Add(resultSubFile.Replace(ContextualPath, windowsPath).Replace("/", "\\"));
                        }
                        resultFile.FilesWithPath = list.ToArray();
	                }
                }
            }
            else if (pathList.Any(k => k.FolderInfoType == FolderInfoType.Folder))
            {
                resultFile = RenvetecBusiness.Instance.GetFilesFromUnity(path.Path, extensions);
            }
            onRefreshCompleted(resultFile);
        }

        /// <summary>
        /// Lists removable storage by scanning the root mount folder, skipping the excluded entries
        /// below and any /storage/sdcard path. Labels are attached with one cache reload for the
        /// whole scan. Any failure is logged, and the devices gathered before it are returned.
        /// </summary>
        public FolderInfo[] GetAndroidStorage()
        {
            Debug.Log("GetAndroidStorage");
            var infos = new List<FolderInfo>();
            try
            {
                string rootStoragePath = "/mnt/media_rw/";
                var pluginBridge = new RenvetecPluginFirmwareBridge();
                // On the platform whose name equals this literal, drives sit under /storage/
                // instead.
                if (pluginBridge.GetPlatformName().Equals("Player4K"))
                {
                    rootStoragePath = "/storage/";
                }

                var androidStorageDevices = Directory.GetDirectories(rootStoragePath);
                var excludedFolders = new HashSet<string>
                {
                    "/storage/ls",
                    "/storage/emulated",
                    "/storage/self",
                };

                //A CAUSE DES LIENS STORAGE/EMULATED et STORAGE/SELF ont obtient les mêmes devices
                //on compare donc avec un hashset case insensitive pour tout exclure efficacement.

                bool reloadVolumeLabels = true;
                foreach (var device in androidStorageDevices)
                {
                    // Device paths are lower-cased before the lookup, so the excluded entries must
                    // be written in lower case.
                    if (!excludedFolders.Contains(device.ToLowerInvariant()) && !device.StartsWith("/storage/sdcard"))
                    {
                        string label = GetLabelIfAny(device, ref reloadVolumeLabels);
                        infos.Add(FolderInfo.Create(device, device, FolderInfoType.Drive, BrowseStorageMethod.SenselessBrowsingMethod, label));
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex);
            }
            return infos.ToArray();
        }

        public FolderInfo[] GetSmbShares(string device, string user, string password)
        {
            try
            {
                var path = "smb://";
                if (!string.IsNullOrEmpty(user))
                {
                    path += user;
                    if (!string.IsNullOrEmpty(password))
                    {
                        path += (":" + password);
                    }
                    path += "@";
                }

                path += device + "/";
                // The log line leaves out the user and password part of the URL.
                Debug.Log("GetSmbShares : smb://" + device + "/");
                var dirList = new AndroidJavaClass("com.elvenix.zmc4k.pluginandroid.Bridge").CallStatic<string[]>("GetFoldersFromPath", path, false);

                return dirList.Select(
                    shareName =>
                    {
                        var windowsLikeShare = "\\\\" + device + "\\" + shareName;
                        return FolderInfo.Create(shareName, windowsLikeShare, FolderInfoType.Share, BrowseStorageMethod.SenselessBrowsingMethod);
                    })
                        .ToArray();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Forwards share listing to the plugin bridge, which reports through onResult. The
        /// workgroup is passed on here, unlike in the synchronous overload.
        /// </summary>
        protected override IEnumerator GetSmbShares(string host, string username, string cryptedPassword, string workgroup, Action<FolderInfo[]> onResult)
        {
            var bridge = new RenvetecPluginFirmwareBridge();
            yield return StartCoroutine(bridge.GetSharedFolders(host, username, cryptedPassword, workgroup, onResult));
        }

        /// <summary>
        /// Delegates the availability check to the plugin bridge.
        /// </summary>
        public override bool IsPlayerSharedFolderAvailable(string playerName)
        {
            var bridge = new RenvetecPluginFirmwareBridge();
            return bridge.IsPlayerSharedFolderAvailable(playerName);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using Renvetec.Api.Common;
using UnityEngine;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Wrapper over the player firmware plugin (the Java class below): device facts, capability
    /// checks, playback, music playlist, ISO mounting, network discovery and long tasks. Like
    /// AndroidBridge, each call catches errors and returns a fallback value.
    /// Long firmware tasks are started by name and polled with GetTaskStatus ("RUNNING",
    /// "COMPLETED", or "FAILED").
    /// </summary>
    public class RenvetecPluginFirmwareBridge
    {
        private const string FirmwareClassName = "com.elvenix.zmc4k.pluginandroid.FirmwareBridge";
        private const string MediaInfoTaskName = "getMediaInfo";
        private const string SharedFoldersTaskName = "getSharedFolders";
        private const string Failed = "Failed";

        /// <summary>
        /// Folder under which MountIso exposes the content of an ISO image.
        /// </summary>
        public static string MountRoot
        {
            get { return "/mnt/iso/"; }
        }

        private AndroidJavaClass _firmware;
        private AndroidJavaClass Firmware
        {
            get
            {
                if (_firmware == null)
                {
                    _firmware = new AndroidJavaClass(FirmwareClassName);
                }
                return _firmware;
            }
        }

        private T Call<T>(string method, T fallback, params object[] args)
        {
            try
            {
                return Firmware.CallStatic<T>(method, args);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return fallback;
            }
        }

        private void Invoke(string method, params object[] args)
        {
            try
            {
                Firmware.CallStatic(method, args);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        #region Device

        public string GetModelName()
        {
            return Call<string>("GetModelName", string.Empty);
        }

        /// <summary>
        /// The firmware (OS) name and version.
        /// </summary>
        public string GetDisplayName()
        {
            return Call<string>("GetDisplayName", string.Empty);
        }

        /// <summary>
        /// The platform of the player: "Player4K", "Player4KHDR", "PlayerDolbyVision"...
        /// </summary>
        public string GetPlatformName()
        {
            return Call<string>("GetPlatformName", string.Empty);
        }

        public string GetRemoteModel()
        {
            return Call<string>("GetRemoteModel", string.Empty);
        }

        /// <summary>
        /// Identifier of this player, to which a licence is bound.
        /// </summary>
        public string GetDeviceId()
        {
            return Call<string>("GetDeviceId", string.Empty);
        }

        /// <summary>
        /// True only on a player built by Renvetec; any failure to ask counts as another device.
        /// </summary>
        public bool IsRenvetecPlayer()
        {
            return Call("IsRenvetecPlayer", false);
        }

        public bool IsPlayerDolbyVision()
        {
            return Call("IsPlayerDolbyVision", false);
        }

        public bool IsPackageInstalled(string packageName)
        {
            return Call("IsPackageInstalled", false, packageName);
        }

        public string GetPackageVersion(string packageName)
        {
            return Call<string>("GetPackageVersion", null, packageName);
        }

        /// <summary>
        /// Free space of the player's storage in bytes; 0 when unknown.
        /// </summary>
        public long GetAvailableSpace()
        {
            return Call("GetAvailableSpace", 0L);
        }

        /// <summary>
        /// The USB drives plugged in, as "mountPath|label".
        /// </summary>
        public IEnumerable<string> GetUsbList()
        {
            return Call<string[]>("GetUsbList", null) ?? new string[0];
        }

        /// <summary>
        /// Shares a folder of the player over SMB under the given name; returns the network path
        /// of the share (\\host\share), or empty when it failed.
        /// </summary>
        public string ShareFolder(string path, string shareName)
        {
            return Call<string>("ShareFolder", string.Empty, path, shareName);
        }

        #endregion

        #region Capabilities

        public bool IsPlayerMediaInfoAvailable()
        {
            return Call("IsPlayerMediaInfoAvailable", false);
        }

        public bool IsPlayerDirectOutputAvailable()
        {
            return Call("IsPlayerDirectOutputAvailable", false);
        }

        public bool IsPlayerBlurayMenuAvailable()
        {
            return Call("IsPlayerBlurayMenuAvailable", false);
        }

        public bool IsPlayerMireVideoAvailable()
        {
            return Call("IsPlayerMireVideoAvailable", false);
        }

        public bool IsPlayerTrinnovAvailable()
        {
            return Call("IsPlayerTrinnovAvailable", false);
        }

        public bool IsPlayerSharedFolderAvailable(string playerModel)
        {
            return Call("IsPlayerSharedFolderAvailable", false, playerModel);
        }

        #endregion

        #region Display

        /// <summary>
        /// The TV system (output mode) in use: 0 for AUTO, -1 when unknown.
        /// </summary>
        public int GetTvSystem()
        {
            return Call("GetTvSystem", -1);
        }

        public void SetTvSystem(int tvSystem)
        {
            Invoke("SetTvSystem", tvSystem);
        }

        /// <summary>
        /// Shows a picture full screen on the player.
        /// </summary>
        public void ShowImage(string path)
        {
            Invoke("ShowImage", path);
        }

        #endregion

        #region Video

        /// <summary>
        /// Plays a file or URL with the player's video player; source is "local"/"Local" or
        /// "Network". Returns once the player is asked, with an Assets.Scripts.API.ErrorCode value;
        /// the application is paused while it plays.
        /// </summary>
        public Assets.Scripts.API.ErrorCode PlayVideo(string path, bool loop, string source)
        {
            return (Assets.Scripts.API.ErrorCode)Call("PlayVideo", (int)Assets.Scripts.API.ErrorCode.Failed, path, loop, source);
        }

        /// <summary>
        /// Starts a Blu-ray on its disc menu; mountIso when path is an ISO image.
        /// </summary>
        public Assets.Scripts.API.ErrorCode LaunchBlurayMenu(string path, bool mountIso)
        {
            return (Assets.Scripts.API.ErrorCode)Call("LaunchBlurayMenu", (int)Assets.Scripts.API.ErrorCode.Failed, path, mountIso);
        }

        /// <summary>
        /// Plays the videos listed in listFile (titles in titleFile), starting at currentVideo.
        /// </summary>
        public bool VideoPlaylist(string listFile, string titleFile, string currentVideo, int position, bool repeat, string source)
        {
            return Call("VideoPlaylist", false, listFile, titleFile, currentVideo, position, repeat, source);
        }

        /// <summary>
        /// "position|duration" of the resume point saved for a mounted path, or empty.
        /// </summary>
        public string GetBookmark(string mountPath)
        {
            return Call<string>("GetBookmark", string.Empty, mountPath);
        }

        public void SetIsPlaying(bool isPlaying)
        {
            Invoke("SetIsPlaying", isPlaying);
        }

        /// <summary>
        /// Presses the key of that Android key code name count times, as the player's remote would.
        /// </summary>
        public void PressKey(string keyCode, int count)
        {
            Invoke("PressKey", keyCode, count);
        }

        public void MountIso(string isoPath)
        {
            Invoke("MountIso", isoPath);
        }

        public void UMountIso()
        {
            Invoke("UMountIso");
        }

        #endregion

        #region Music

        public void SetRepeatMusicMode(bool repeat)
        {
            Invoke("SetRepeatMusicMode", repeat);
        }

        public void SetShuffleMode(bool shuffle)
        {
            Invoke("SetShuffleMode", shuffle);
        }

        public void StopMusic()
        {
            Invoke("StopMusic");
        }

        public void AddTracksToPlaylist(string[] tracks)
        {
            Invoke("AddTracksToPlaylist", new object[] { tracks });
        }

        public void LaunchPlaylist(int position)
        {
            Invoke("LaunchPlaylist", position);
        }

        #endregion

        #region Tasks

        public string GetTaskStatus(string taskName)
        {
            return Call<string>("GetTaskStatus", string.Empty, taskName);
        }

        public void StopTask(string taskName)
        {
            Invoke("StopTask", taskName);
        }

        /// <summary>
        /// Runs the firmware MediaInfo task on a file; it writes mediaInfoResult.xml. onResult gets
        /// the task's answer, or "Failed".
        /// </summary>
        public IEnumerator GetMediaInfo(string file, Action<string> onResult)
        {
            string status;
            try
            {
                Firmware.CallStatic("GetMediaInfo", file);
                status = Firmware.CallStatic<string>("GetTaskStatus", MediaInfoTaskName);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                status = null;
            }

            while (status == "RUNNING")
            {
                yield return null;
                status = GetTaskStatus(MediaInfoTaskName);
            }

            var result = status == "COMPLETED" ? Call<string>("GetMediaInfoResult", Failed) : Failed;
            if (onResult != null)
                onResult(string.IsNullOrEmpty(result) ? Failed : result);
        }

        /// <summary>
        /// Starts the search for servers on the local network; see GetSubnetServersResult.
        /// </summary>
        public void GetSubnetServers()
        {
            Invoke("GetSubnetServers");
        }

        /// <summary>
        /// The servers found so far, each as "name|path".
        /// </summary>
        public FolderInfo[] GetSubnetServersResult()
        {
            return ToFolderInfos(Call<string[]>("GetSubnetServersResult", null), FolderInfoType.Device);
        }

        /// <summary>
        /// Lists the shares of an SMB host; onResult gets them, or null when the host could not be
        /// read.
        /// </summary>
        public IEnumerator GetSharedFolders(string host, string user, string cryptedPassword, string workgroup, Action<FolderInfo[]> onResult)
        {
            string status;
            try
            {
                Firmware.CallStatic("GetSharedFolders", host, user, cryptedPassword, workgroup);
                status = Firmware.CallStatic<string>("GetTaskStatus", SharedFoldersTaskName);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                status = null;
            }

            while (status == "RUNNING")
            {
                yield return null;
                status = GetTaskStatus(SharedFoldersTaskName);
            }

            FolderInfo[] shares = null;
            if (status == "COMPLETED")
            {
                shares = ToFolderInfos(Call<string[]>("GetSharedFoldersResult", null), FolderInfoType.Share);
            }

            if (onResult != null)
                onResult(shares);
        }

        private static FolderInfo[] ToFolderInfos(string[] entries, FolderInfoType type)
        {
            var result = new List<FolderInfo>();
            if (entries == null)
                return result.ToArray();

            foreach (var entry in entries)
            {
                if (string.IsNullOrEmpty(entry))
                    continue;

                // "name|path"; an entry without a path uses its name.
                var parts = entry.Split('|');
                var name = parts[0];
                var path = parts.Length > 1 && !string.IsNullOrEmpty(parts[1]) ? parts[1] : name;
                result.Add(FolderInfo.Create(name, path, type, BrowseStorageMethod.SenselessBrowsingMethod));
            }
            return result.ToArray();
        }

        #endregion
    }
}

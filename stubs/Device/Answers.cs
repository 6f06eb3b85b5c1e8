// Stand-in for the Android TV player and its Java plugins: the answer to each Java method the
// application calls (Bridge, FirmwareBridge, OpenSubtitles, UnityPlayer), from the device state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace DeviceStandIn
{
    public sealed partial class Device
    {
        private readonly Dictionary<string, string> _taskStatus = new Dictionary<string, string>();
        private readonly Dictionary<string, int> _taskPolls = new Dictionary<string, int>();
        private string _mediaInfoResult = "Failed";
        private string _mediaAction = "";
        private string _hash;

        private bool Answer(AndroidCall c, out object r)
        {
            r = null;
            switch (c.ClassName)
            {
                case UnityPlayerClass:
                    // Of Unity's UnityPlayer, only the static currentActivity field gets an answer
                    // here: the activity object the device created. Unity's class also has other
                    // members, such as UnitySendMessage. In this stub those get no answer, so the
                    // call is recorded as unanswered and returns null.
                    if (c.Member != "currentActivity") return false;
                    r = _activity;
                    return true;
                case OpenSubtitlesClass:
                    switch (c.Member)
                    {
                        case "ComputeStart": _hash = MediaProbe.OpenSubtitlesHash(S(c, 0)); return true;
                        case "IsHashCompleted": r = true; return true;
                        case "ComputeHash": r = _hash; return true;
                    }
                    return false;
                case BridgeClass: return AnswerBridge(c, ref r);
                case FirmwareClass: return AnswerFirmware(c, ref r);
            }
            return false;
        }

        private bool AnswerBridge(AndroidCall c, ref object r)
        {
            switch (c.Member)
            {
                case "GotoUrlWithDefaultAndroidApp": lock (_lock) UrlsOpened.Add(S(c, 1)); return true;
                case "GetStartup": r = StartOnBoot; return true;
                case "SetStartup": StartOnBoot = Convert.ToInt32(c.Args[1]) != 0; return true;
                case "GetCurrentAndroidDeviceUserEmail": r = AccountEmail; return true;
                case "GetPathFromNativeRequest": return true;
                case "IsPathNativeAvailable": r = true; return true;
                case "GetPathFromNativeResult": r = PickedPath ?? ""; return true;
                case "MediaAction": _mediaAction = MediaProbe.JavaMediaJson(MediaInfoCommand, S(c, 0)); return true;
                case "IsMediaActionRunning": r = false; return true;
                case "GetMediaAction": r = _mediaAction; return true;
                case "PlayMP4WithDefaultPlayer": Played(c, S(c, 1)); r = true; return true;
                case "Streaming": Played(c, S(c, 1)); return true;
                case "TogglePause": return true;
                case "OpenFile": lock (_lock) FilesOpened.Add(S(c, 1)); return true;
                case "GetBookmarkValues": r = Bookmark(S(c, 0)); return true;
                case "GetBookmarkPercentage":
                    {
                        var parts = Bookmark(S(c, 0)).Split('|');
                        double pos, dur;
                        r = parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out pos)
                            && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dur) && dur > 0
                            ? (float)(pos * 100 / dur) : 0f;
                        return true;
                    }
                case "GetLockFile": ScreenSaverLocked = true; r = true; return true;
                case "TryReleaseLockFile": ScreenSaverLocked = false; r = true; return true;
                case "GetScreenSaverTimer": r = ScreenSaverTimer; return true;
                case "GetFoldersFromPath": r = SmbUrlShares(S(c, 0)); return true;
            }
            return false;
        }

        private bool AnswerFirmware(AndroidCall c, ref object r)
        {
            if (MissingFirmwareMethods.Contains(c.Member)) throw new MissingMethodException(FirmwareClass, c.Member);
            switch (c.Member)
            {
                case "GetModelName": r = ModelName; return true;
                case "GetDisplayName": r = DisplayName; return true;
                case "GetPlatformName": r = PlatformName; return true;
                case "GetRemoteModel": r = RemoteModel; return true;
                case "GetDeviceId": r = DeviceId; return true;
                case "IsRenvetecPlayer": r = IsRenvetecPlayer; return true;
                case "IsPlayerDolbyVision": r = DolbyVision; return true;
                case "IsPackageInstalled": r = Packages.ContainsKey(S(c, 0) ?? ""); return true;
                case "GetPackageVersion": { string v; Packages.TryGetValue(S(c, 0) ?? "", out v); r = v; return true; }
                case "GetAvailableSpace":
                    r = FreeSpace >= 0 ? FreeSpace : new DriveInfo(Path.GetFullPath(StorageRoot ?? "/")).AvailableFreeSpace;
                    return true;
                case "GetUsbList": r = UsbDrives.ToArray(); return true;
                case "ShareFolder":
                    if (string.IsNullOrEmpty(S(c, 0)) || string.IsNullOrEmpty(S(c, 1))) { r = ""; return true; }
                    lock (_lock) FoldersShared.Add(S(c, 0) + "|" + S(c, 1));
                    r = "\\\\" + NetworkName + "\\" + S(c, 1);
                    return true;
                case "IsPlayerMediaInfoAvailable": r = MediaInfoAvailable; return true;
                case "IsPlayerDirectOutputAvailable": r = DirectOutputAvailable; return true;
                case "IsPlayerBlurayMenuAvailable": r = BlurayMenuAvailable; return true;
                case "IsPlayerMireVideoAvailable": r = MireVideoAvailable; return true;
                case "IsPlayerTrinnovAvailable": r = TrinnovAvailable; return true;
                case "IsPlayerSharedFolderAvailable":
                    r = SharedFolderModels.Count == 0 || SharedFolderModels.Contains(S(c, 0));
                    return true;
                case "GetTvSystem": r = TvSystem; return true;
                case "SetTvSystem":
                    {
                        int tv = Convert.ToInt32(c.Args[0]);
                        lock (_lock) TvSystemsSet.Add(tv);
                        if (tv == 0 || SupportedTvSystems.Count == 0 || SupportedTvSystems.Contains(tv)) TvSystem = tv;
                        return true;
                    }
                case "ShowImage": lock (_lock) ImagesShown.Add(S(c, 0)); return true;
                case "PlayVideo":
                case "LaunchBlurayMenu": Played(c, S(c, 0)); r = PlayResult; return true;
                case "VideoPlaylist": Played(c, S(c, 2)); r = true; return true;
                case "GetBookmark": r = Bookmark(S(c, 0)); return true;
                case "MountIso": lock (_lock) IsosMounted.Add(S(c, 0)); return true;
                case "PressKey": lock (_lock) for (var i = 0; i < Convert.ToInt32(c.Args[1]); i++) _keysPressed.Add(S(c, 0)); return true;
                case "SetIsPlaying":
                case "UMountIso":
                case "SetRepeatMusicMode":
                case "SetShuffleMode":
                case "StopMusic":
                case "AddTracksToPlaylist":
                case "LaunchPlaylist":
                    return true;
                case "GetTaskStatus": r = TaskStatus(S(c, 0)); return true;
                case "StopTask": lock (_lock) _taskStatus[S(c, 0) ?? ""] = "STOPPED"; return true;
                case "GetMediaInfo":
                    {
                        // The firmware writes the MediaInfo XML where MediaInfoWorkerComponent reads it.
                        var xml = MediaProbe.FirmwareXml(MediaInfoCommand, S(c, 0));
                        var dest = Path.Combine(Directory.Exists("/tmp/") ? "/tmp/" : "/data/system/smb/", "mediaInfoResult.xml");
                        if (xml != null)
                        {
                            try { File.WriteAllText(dest, xml); }
                            catch (Exception) { xml = null; }
                        }
                        _mediaInfoResult = xml != null ? dest : "Failed";
                        StartTask("getMediaInfo", xml != null);
                        return true;
                    }
                case "GetMediaInfoResult": r = _mediaInfoResult; return true;
                case "GetSubnetServers": StartTask("getSubnetServers", true); return true;
                case "GetSubnetServersResult": r = Servers.Select(s => s + "|\\\\" + s).ToArray(); return true;
                case "GetSharedFolders":
                    _sharedFoldersHost = S(c, 0);
                    StartTask("getSharedFolders", LoginAccepted(S(c, 1), S(c, 2)) && ShareNames() != null);
                    return true;
                case "GetSharedFoldersResult":
                    r = (ShareNames() ?? new string[0]).Select(s => s + "|\\\\" + _sharedFoldersHost + "\\" + s).ToArray();
                    return true;
                case "MountSmbShare": r = Mount(S(c, 0), S(c, 1), S(c, 2), S(c, 3)); return true;
                case "UMountSmbShare": lock (_lock) SharesUnmounted.Add(S(c, 0)); return true;
            }
            return false;
        }

        private string _sharedFoldersHost;

        private static string S(AndroidCall c, int i)
        {
            return i < c.Args.Length && c.Args[i] != null ? Convert.ToString(c.Args[i], CultureInfo.InvariantCulture) : null;
        }

        private void Played(AndroidCall c, string path)
        {
            var options = string.Join(";", c.Args.Select((a, i) => new { a, i })
                .Where(x => !(x.a is AndroidJavaObject) && Convert.ToString(x.a) != path)
                .Select(x => "arg" + x.i + "=" + Show(x.a)));
            lock (_lock) VideosPlayed.Add(new PlayedVideo { Method = c.Member, Path = path, Options = options });
            TakeScreen();
        }

        private string Bookmark(string mountPath)
        {
            string v;
            return mountPath != null && Bookmarks.TryGetValue(mountPath, out v) ? v : "";
        }

        private void StartTask(string name, bool succeeds)
        {
            lock (_lock)
            {
                _taskStatus[name] = succeeds ? "COMPLETED" : "FAILED";
                _taskPolls[name] = Math.Max(0, TaskPolls);
            }
        }

        /// <summary>"RUNNING" for the first TaskPolls asks, then the end status; "" for a task never started.</summary>
        private string TaskStatus(string name)
        {
            lock (_lock)
            {
                string status;
                if (name == null || !_taskStatus.TryGetValue(name, out status)) return "";
                if (status != "STOPPED" && _taskPolls[name] > 0) { _taskPolls[name]--; return "RUNNING"; }
                return status;
            }
        }

        private bool LoginAccepted(string user, string cryptedPassword)
        {
            string expected;
            return SmbLogins.Count == 0 || (user != null && SmbLogins.TryGetValue(user, out expected) && expected == (cryptedPassword ?? ""));
        }

        /// <summary>The shares: names of StorageRoot's subfolders; null when there is no storage folder.</summary>
        private string[] ShareNames()
        {
            if (string.IsNullOrEmpty(StorageRoot) || !Directory.Exists(StorageRoot)) return null;
            return Directory.GetDirectories(StorageRoot).Select(Path.GetFileName)
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>Java GetFoldersFromPath("smb://[user[:password]@]host/"): the share names, or null when refused.</summary>
        private string[] SmbUrlShares(string url)
        {
            if (url == null || !url.StartsWith("smb://", StringComparison.OrdinalIgnoreCase)) return null;
            var rest = url.Substring(6);
            string user = null, password = null;
            int at = rest.LastIndexOf('@');
            if (at >= 0)
            {
                var login = rest.Substring(0, at);
                rest = rest.Substring(at + 1);
                int colon = login.IndexOf(':');
                user = colon >= 0 ? login.Substring(0, colon) : login;
                password = colon >= 0 ? login.Substring(colon + 1) : "";
            }
            return LoginAccepted(user, password) ? ShareNames() : null;
        }

        /// <summary>MountSmbShare: the local folder standing for the share, or "" when refused or missing.</summary>
        private string Mount(string host, string share, string user, string cryptedPassword)
        {
            var names = ShareNames();
            var name = names == null || share == null ? null : names.FirstOrDefault(n => string.Equals(n, share, StringComparison.OrdinalIgnoreCase));
            if (name == null || !LoginAccepted(user, cryptedPassword)) return "";
            var local = Path.GetFullPath(Path.Combine(StorageRoot, name));
            lock (_lock) SharesMounted.Add("\\\\" + host + "\\" + share + " -> " + local);
            return local;
        }
    }
}

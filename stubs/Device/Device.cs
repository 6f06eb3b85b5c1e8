// Stand-in for the Android TV player and its Java plugins: the state a run sets, what the
// application asked (records), installation as the engine stand-in's AndroidDevice.Handler, and
// the native player taking the screen (application pause/focus delivered on the following frames).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DeviceStandIn
{
    /// <summary>One Java call as the application made it.</summary>
    public sealed class RecordedCall
    {
        public string ClassName;
        public string Member;
        public object[] Args;

        public override string ToString()
        {
            return ClassName + "." + Member + "(" + string.Join(", ", Args.Select(Device.Show)) + ")";
        }
    }

    /// <summary>A video handed to a native player (PlayVideo, LaunchBlurayMenu, VideoPlaylist, PlayMP4WithDefaultPlayer, Streaming).</summary>
    public sealed class PlayedVideo
    {
        public string Method;
        public string Path;
        /// <summary>The other arguments, as "name=value" joined by ';'.</summary>
        public string Options;

        public override string ToString() { return Method + " " + Path + " [" + Options + "]"; }
    }

    /// <summary>
    /// The player: answers the Java calls of com.elvenix.zmc4k.pluginandroid.Bridge, .FirmwareBridge,
    /// .OpenSubtitles and com.unity3d.player.UnityPlayer from the state below, and records them.
    /// </summary>
    public sealed partial class Device
    {
        public const string BridgeClass = "com.elvenix.zmc4k.pluginandroid.Bridge";
        public const string FirmwareClass = "com.elvenix.zmc4k.pluginandroid.FirmwareBridge";
        public const string OpenSubtitlesClass = "com.elvenix.zmc4k.pluginandroid.OpenSubtitles";
        public const string UnityPlayerClass = "com.unity3d.player.UnityPlayer";

        /// <summary>The installed device, if any.</summary>
        public static Device Current { get; private set; }

        // ---- State a run sets ----
        public string ModelName = "Renvetec 4K HDR";
        /// <summary>Firmware (OS) name and version.</summary>
        public string DisplayName = "Renvetec OS 1.0";
        /// <summary>"Player4K", "PlayerHDR" or "PlayerDolbyVision".</summary>
        public string PlatformName = "PlayerHDR";
        /// <summary>The remote's model: "ZAP005", "ZAP006" or "ZAP007" have a remote help.</summary>
        public string RemoteModel = "ZAP005";
        public string DeviceId = "STANDIN-DEVICE-0001";
        public bool IsRenvetecPlayer = true;
        /// <summary>"name|model" of another player on the network (answering discovery), or none.</summary>
        public string NetworkPlayer;
        private System.Net.Sockets.UdpClient _networkPlayer;
        public bool DolbyVision;
        /// <summary>Installed packages: name to version.</summary>
        public Dictionary<string, string> Packages = new Dictionary<string, string>();
        /// <summary>Android screensaver delay in minutes, as the Java side answers it.</summary>
        public string ScreenSaverTimer = "10";
        public string AccountEmail = "";
        public bool StartOnBoot;
        /// <summary>Current TV system (0 = AUTO).</summary>
        public int TvSystem;
        /// <summary>TV systems SetTvSystem accepts (0 always); empty: all.</summary>
        public List<int> SupportedTvSystems = new List<int>();
        /// <summary>Free bytes; negative: the real free space of StorageRoot's drive.</summary>
        public long FreeSpace = -1;
        /// <summary>A folder on this machine standing for the player's storage: its subfolders are the SMB shares.</summary>
        public string StorageRoot;
        /// <summary>The player's network name, as in \\name\share answers.</summary>
        public string NetworkName = "renvetec-player";
        /// <summary>SMB servers found on the LAN (host names).</summary>
        public List<string> Servers = new List<string>();
        /// <summary>USB drives as "mountPath|label".</summary>
        public List<string> UsbDrives = new List<string>();
        /// <summary>SMB logins accepted: user to crypted password; empty: any login.</summary>
        public Dictionary<string, string> SmbLogins = new Dictionary<string, string>();
        public bool MediaInfoAvailable = true, DirectOutputAvailable = true, BlurayMenuAvailable = true,
            MireVideoAvailable = true, TrinnovAvailable = true;
        /// <summary>Models that IsPlayerSharedFolderAvailable accepts; empty: all.</summary>
        public List<string> SharedFolderModels = new List<string>();
        /// <summary>Resume points: mount path to "position|duration".</summary>
        public Dictionary<string, string> Bookmarks = new Dictionary<string, string>();
        /// <summary>The path the native file picker answers ("" when nothing was picked).</summary>
        public string PickedPath = "";
        /// <summary>Assets.Scripts.API.ErrorCode value PlayVideo/LaunchBlurayMenu answer (0 = None).</summary>
        public int PlayResult;
        /// <summary>Device frames the native player keeps the screen before handing it back.</summary>
        public int PlaybackFrames = 1;
        /// <summary>Polls a firmware task answers "RUNNING" before its end status.</summary>
        public int TaskPolls = 1;
        /// <summary>The Debian MediaInfo command line tool.</summary>
        public string MediaInfoCommand = "mediainfo";
        /// <summary>FirmwareBridge methods this (older) firmware lacks: calling one fails.</summary>
        public List<string> MissingFirmwareMethods = new List<string>();

        // ---- Records ----
        public readonly List<RecordedCall> Calls = new List<RecordedCall>();
        public readonly List<PlayedVideo> VideosPlayed = new List<PlayedVideo>();
        public readonly List<int> TvSystemsSet = new List<int>();
        public readonly List<string> UrlsOpened = new List<string>();
        /// <summary>The player's keys pressed through the firmware (its key code names), once per press.</summary>
        /// (a copy: the remote-control API presses them from its own thread).
        public List<string> KeysPressed { get { lock (_lock) return _keysPressed.ToList(); } }
        private readonly List<string> _keysPressed = new List<string>();
        /// <summary>Files given to Android's OpenFile (the updater's installers).</summary>
        public readonly List<string> FilesOpened = new List<string>();
        public readonly List<string> ImagesShown = new List<string>();
        /// <summary>"\\host\share -> local path" for each successful MountSmbShare.</summary>
        public readonly List<string> SharesMounted = new List<string>();
        public readonly List<string> SharesUnmounted = new List<string>();
        /// <summary>"path|shareName" for each ShareFolder.</summary>
        public readonly List<string> FoldersShared = new List<string>();
        public readonly List<string> IsosMounted = new List<string>();
        /// <summary>Unknown calls (also printed to stderr).</summary>
        public readonly List<RecordedCall> Unanswered = new List<RecordedCall>();
        /// <summary>True while a native player holds the screen.</summary>
        public bool IsPlaying { get; private set; }
        public bool ScreenSaverLocked { get; private set; }

        private readonly object _lock = new object();
        private readonly AndroidJavaObject _activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
        private readonly List<KeyValuePair<int, Action>> _pending = new List<KeyValuePair<int, Action>>();
        private int _frame;

        public void Install()
        {
            AndroidDevice.Handler = Handle;
            Current = this;
            if (NetworkPlayer != null)
            {
                // Another player on the network: it answers the players' discovery broadcast
                // (UDP, the remote-control port) with its "name|model", from this machine.
                _networkPlayer = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Any, 8990));
                new System.Threading.Thread(AnswerDiscovery) { IsBackground = true }.Start(_networkPlayer);
            }
        }

        public void Uninstall()
        {
            if (Current == this)
            {
                AndroidDevice.Handler = null;
                Current = null;
            }
            if (_networkPlayer != null) _networkPlayer.Close();
        }

        private void AnswerDiscovery(object socket)
        {
            var udp = (System.Net.Sockets.UdpClient)socket;
            var answer = System.Text.Encoding.UTF8.GetBytes(NetworkPlayer);
            try
            {
                while (true)
                {
                    System.Net.IPEndPoint sender = null;
                    if (System.Text.Encoding.UTF8.GetString(udp.Receive(ref sender)) == "ZMC_DISCOVERY")
                        udp.Send(answer, answer.Length, sender);
                }
            }
            catch (Exception) { }
        }

        private object Handle(AndroidCall call)
        {
            var recorded = new RecordedCall { ClassName = call.ClassName, Member = call.Member, Args = call.Args };
            lock (_lock) Calls.Add(recorded);
            object answer;
            if (Answer(call, out answer)) return answer;
            lock (_lock) Unanswered.Add(recorded);
            Console.Error.WriteLine("DeviceStandIn: no answer for " + recorded + " -> default " + call.ReturnType.Name);
            return null;
        }

        // ---- The native player takes the screen ----

        /// <summary>
        /// A native player starts: at the next device tick the app gets OnApplicationPause(true) and
        /// OnApplicationFocus(false); PlaybackFrames ticks later, OnApplicationPause(false) and
        /// OnApplicationFocus(true).
        /// </summary>
        private void TakeScreen()
        {
            lock (_lock)
            {
                _pending.Add(new KeyValuePair<int, Action>(_frame + 1, () =>
                {
                    IsPlaying = true;
                    EngineHost.SendApplicationPause(true);
                    EngineHost.SendApplicationFocus(false);
                }));
                _pending.Add(new KeyValuePair<int, Action>(_frame + 1 + Math.Max(1, PlaybackFrames), () =>
                {
                    IsPlaying = false;
                    EngineHost.SendApplicationPause(false);
                    EngineHost.SendApplicationFocus(true);
                }));
            }
        }

        /// <summary>One device tick: delivers the pause/resume messages that are due. Call after each engine frame.</summary>
        public void Tick()
        {
            List<Action> due;
            lock (_lock)
            {
                _frame++;
                due = _pending.Where(p => p.Key <= _frame).Select(p => p.Value).ToList();
                _pending.RemoveAll(p => p.Key <= _frame);
            }
            foreach (var a in due) a();
        }

        /// <summary>One frame: the engine frame (skipped while the native player holds the screen, as the app is paused), then Tick.</summary>
        public void Step(float deltaTime)
        {
            if (!IsPlaying) EngineHost.Step(deltaTime);
            Tick();
        }

        /// <summary>Frames of deltaTime until seconds of game time have passed (paused frames do not count).</summary>
        public void Run(float seconds, float deltaTime)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-6f) Step(deltaTime);
        }

        /// <summary>Ends any playback now, delivering the messages still pending.</summary>
        public void FinishPlayback()
        {
            List<Action> due;
            lock (_lock)
            {
                due = _pending.Select(p => p.Value).ToList();
                _pending.Clear();
            }
            foreach (var a in due) a();
        }

        internal static string Show(object o)
        {
            if (o == null) return "null";
            if (o is string s) return "\"" + s + "\"";
            if (o is AndroidJavaObject j) return "<" + j.ClassName + ">";
            if (o is Array a) return "[" + string.Join(", ", a.Cast<object>().Select(Show)) + "]";
            return Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

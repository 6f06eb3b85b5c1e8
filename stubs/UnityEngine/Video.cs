// Part of the engine stand-in (UnityEngine.Video): a video player that reads the media's length and
// frame rate with ffprobe and only counts time while it plays.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        Url = 1,
    }

    /// <summary>
    /// Plays nothing: Prepare asks ffprobe (Debian's) about the URL or file; when it answers, the
    /// player is prepared with the media's length, frame rate and audio tracks, and while playing its
    /// time and frame advance with the frame time until the end. A URL or file that ffprobe cannot
    /// open raises errorReceived (and logs the error, as the engine does) and stays unprepared.
    /// </summary>
    public sealed partial class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        private sealed class Probe
        {
            public double Length;
            public float FrameRate;
            public ushort AudioTracks;
            public string Error;
        }

        [NonSerialized] private Task<Probe> _probe;
        [NonSerialized] private bool _prepared, _playing, _seekPending;
        [NonSerialized] private double _time, _length;
        [NonSerialized] private float _frameRate;
        [NonSerialized] private ushort _audioTracks;
        [NonSerialized] private float _volume = 1f;

        public event EventHandler seekCompleted;
        public event ErrorEventHandler errorReceived;

        public bool playOnAwake { get; set; } = true;
        public VideoSource source { get; set; }
        public string url { get; set; } = "";
        public RenderTexture targetTexture { get; set; }

        public bool isPrepared { get { return _prepared; } }
        public bool isPlaying { get { return _playing; } }
        public float frameRate { get { return _prepared ? _frameRate : 0f; } }
        public ulong frameCount { get { return _prepared ? (ulong)(_length * _frameRate) : 0UL; } }
        public double length { get { return _prepared ? _length : 0.0; } }
        public ushort audioTrackCount { get { return _prepared ? _audioTracks : (ushort)0; } }

        /// <summary>The volume last set for a track (what the stand-in would play at).</summary>
        internal float HostVolume { get { return _volume; } }

        public long frame
        {
            get { return _prepared ? (long)(_time * _frameRate) : -1L; }
            set
            {
                if (!_prepared) return;
                _time = Math.Max(0.0, Math.Min(_length, value / (double)_frameRate));
                _seekPending = true;
            }
        }

        public void Prepare()
        {
            if (_prepared || _probe != null) return;
            var target = url;
            _probe = Task.Run(() => RunProbe(target));
        }

        public void Play()
        {
            Prepare();
            _playing = true;
        }

        public void Pause() { _playing = false; }

        public void Stop()
        {
            _playing = false;
            _prepared = false;
            _probe = null;
            _time = 0.0;
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume) { _volume = Mathf.Clamp(volume, 0f, 1f); }

        internal override void EngineOnEnable()
        {
            if (playOnAwake && !string.IsNullOrEmpty(url)) Play();
        }

        internal override void EngineUpdate()
        {
            if (_probe != null)
            {
                if (!_probe.IsCompleted) return;
                var probe = _probe.Result;
                _probe = null;
                if (probe.Error != null)
                {
                    _playing = false;
                    Debug.LogError("VideoPlayer cannot play url : " + url + " (" + probe.Error + ")");
                    var e = errorReceived;
                    if (e != null) e(this, probe.Error);
                    return;
                }
                _length = probe.Length;
                _frameRate = probe.FrameRate;
                _audioTracks = probe.AudioTracks;
                _prepared = true;
                return;
            }
            if (_seekPending)
            {
                _seekPending = false;
                var h = seekCompleted;
                if (h != null) h(this);
            }
            if (_playing && _prepared)
            {
                _time += Time.deltaTime;
                if (_time >= _length)
                {
                    _time = _length;
                    _playing = false;
                }
            }
        }

        /// <summary>Length, first video stream's frame rate and audio streams, as ffprobe reads them.</summary>
        private static Probe RunProbe(string target)
        {
            var result = new Probe();
            if (string.IsNullOrEmpty(target)) { result.Error = "No URL set"; return result; }
            try
            {
                var info = new ProcessStartInfo("ffprobe")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                foreach (var a in new[] { "-v", "error", "-show_entries", "format=duration:stream=codec_type,avg_frame_rate", "-of", "compact=p=0", target })
                    info.ArgumentList.Add(a);
                using (var p = Process.Start(info))
                {
                    var error = p.StandardError.ReadToEndAsync();
                    var lines = p.StandardOutput.ReadToEnd().Split('\n');
                    p.WaitForExit();
                    foreach (var line in lines)
                    {
                        string type = null, rate = null;
                        foreach (var pair in line.Trim().Split('|'))
                        {
                            var kv = pair.Split(new[] { '=' }, 2);
                            if (kv.Length != 2) continue;
                            if (kv[0] == "codec_type") type = kv[1];
                            else if (kv[0] == "avg_frame_rate") rate = kv[1];
                            else if (kv[0] == "duration") double.TryParse(kv[1], NumberStyles.Float, CultureInfo.InvariantCulture, out result.Length);
                        }
                        if (type == "audio") result.AudioTracks++;
                        if (type == "video" && result.FrameRate == 0f && rate != null)
                        {
                            var parts = rate.Split('/');
                            double n, d = 1;
                            if (double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out n)
                                && (parts.Length == 1 || double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out d)) && d != 0)
                                result.FrameRate = (float)(n / d);
                        }
                    }
                    if (p.ExitCode != 0 || result.FrameRate <= 0f)
                        result.Error = p.ExitCode != 0 ? error.Result.Trim() : "No video stream";
                }
            }
            catch (Exception ex)
            {
                result.Error = ex.Message;
            }
            return result;
        }
    }
}

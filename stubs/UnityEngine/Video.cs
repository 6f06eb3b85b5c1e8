// Part of the engine stand-in (UnityEngine.Video): a video player that only counts time while it plays.
using System;

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        Url = 1,
    }

    /// <summary>
    /// Plays nothing: Prepare makes it prepared on the next frame, and while playing its time and
    /// frame advance with the frame time until the end (HostLength seconds at HostFrameRate).
    /// </summary>
    public sealed partial class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        /// <summary>Length in seconds of every video the stand-in "opens".</summary>
        public static double HostLength = 60.0;
        /// <summary>Frame rate of every video the stand-in "opens".</summary>
        public static float HostFrameRate = 25f;
        /// <summary>Audio tracks of every video the stand-in "opens".</summary>
        public static ushort HostAudioTrackCount = 1;

        [NonSerialized] private bool _preparing, _prepared, _playing, _seekPending;
        [NonSerialized] private double _time;
        [NonSerialized] private float _volume = 1f;

        public event EventHandler seekCompleted;

        public bool playOnAwake { get; set; } = true;
        public VideoSource source { get; set; }
        public string url { get; set; } = "";
        public RenderTexture targetTexture { get; set; }

        public bool isPrepared { get { return _prepared; } }
        public bool isPlaying { get { return _playing; } }
        public float frameRate { get { return _prepared ? HostFrameRate : 0f; } }
        public ulong frameCount { get { return _prepared ? (ulong)(HostLength * HostFrameRate) : 0UL; } }
        public double length { get { return _prepared ? HostLength : 0.0; } }
        public ushort audioTrackCount { get { return _prepared ? HostAudioTrackCount : (ushort)0; } }

        /// <summary>The volume last set for a track (what the stand-in would play at).</summary>
        internal float HostVolume { get { return _volume; } }

        public long frame
        {
            get { return _prepared ? (long)(_time * HostFrameRate) : -1L; }
            set
            {
                if (!_prepared) return;
                _time = Math.Max(0.0, Math.Min(HostLength, value / (double)HostFrameRate));
                _seekPending = true;
            }
        }

        public void Prepare() { if (!_prepared) _preparing = true; }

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
            _preparing = false;
            _time = 0.0;
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume) { _volume = Mathf.Clamp(volume, 0f, 1f); }

        internal override void EngineOnEnable()
        {
            if (playOnAwake && !string.IsNullOrEmpty(url)) Play();
        }

        internal override void EngineUpdate()
        {
            if (_preparing)
            {
                _preparing = false;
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
                if (_time >= HostLength)
                {
                    _time = HostLength;
                    _playing = false;
                }
            }
        }
    }
}

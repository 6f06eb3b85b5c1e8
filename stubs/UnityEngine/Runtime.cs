// Part of the engine stand-in (UnityEngine): Time, Input, Screen, Application, Debug, SystemInfo, Cursor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Frame time, advanced by EngineHost.Step.</summary>
    public static partial class Time
    {
        private static float _time, _deltaTime, _realtime;
        private static int _frameCount;

        public static float time { get { return _time; } }
        public static float deltaTime { get { return _deltaTime; } }

        internal static int frameCountInternal { get { return _frameCount; } }
        internal static float realtimeInternal { get { return _realtime; } }

        internal static void Advance(float dt)
        {
            if (dt < 0f) dt = 0f;
            _frameCount++;
            _deltaTime = dt;
            _time += dt;
            _realtime += dt;
        }

        internal static void Reset() { _time = _deltaTime = _realtime = 0f; _frameCount = 0; }
    }

    /// <summary>Key codes the project reads (values as in the engine).</summary>
    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        B = 98,
        V = 118,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F6 = 287,
        JoystickButton0 = 330,
    }

    /// <summary>A touch on the screen (only passed around by the project).</summary>
    public partial struct Touch
    {
    }

    /// <summary>
    /// Input for the current frame. The host feeds it for the next frame (HostPress, HostType,
    /// HostButton, ...); EngineHost.Step makes it current.
    /// </summary>
    public static partial class Input
    {
        private static readonly HashSet<KeyCode> _pendingDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _pendingUp = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _holding = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _tapped = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _up = new HashSet<KeyCode>();

        private static readonly HashSet<string> _pendingButtons = new HashSet<string>();
        private static HashSet<string> _buttonsDown = new HashSet<string>();
        private static HashSet<string> _buttonsUp = new HashSet<string>();

        private static readonly Dictionary<string, KeyCode[]> _buttonKeys = new Dictionary<string, KeyCode[]>();

        private static string _pendingText = "";
        private static string _inputString = "";

        private static readonly bool[] _mouseHolding = new bool[3];
        private static readonly bool[] _mouseHeld = new bool[3];
        private static bool _mouseDownThisFrame;
        private static bool _pendingMouseDown;

        /// <summary>The mouse position in pixels; the host sets it.</summary>
        public static Vector3 HostMousePosition;

        static Input() { ResetState(); }

        internal static void ResetState()
        {
            _pendingDown.Clear(); _pendingUp.Clear(); _holding.Clear();
            _tapped = new HashSet<KeyCode>(); _down = new HashSet<KeyCode>(); _held = new HashSet<KeyCode>(); _up = new HashSet<KeyCode>();
            _pendingButtons.Clear(); _buttonsDown = new HashSet<string>(); _buttonsUp = new HashSet<string>();
            _pendingText = ""; _inputString = "";
            Array.Clear(_mouseHolding, 0, 3); Array.Clear(_mouseHeld, 0, 3);
            _mouseDownThisFrame = _pendingMouseDown = false;
            HostMousePosition = Vector3.zero;
            _buttonKeys.Clear();
            // The engine's default input manager: Submit and Cancel.
            _buttonKeys["Submit"] = new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.JoystickButton0 };
            _buttonKeys["Cancel"] = new[] { KeyCode.Escape };
        }

        // ---- Host side ----

        /// <summary>Presses a key for the next frame: down and held then, up the frame after.</summary>
        public static void HostPress(KeyCode key) { _pendingDown.Add(key); }

        /// <summary>Presses a key and keeps it held until HostRelease.</summary>
        public static void HostHold(KeyCode key) { _holding.Add(key); _pendingDown.Add(key); }

        /// <summary>Releases a held key: up on the next frame.</summary>
        public static void HostRelease(KeyCode key) { _holding.Remove(key); _pendingUp.Add(key); }

        /// <summary>Typed text for the next frame (inputString; '\b' is a backspace, '\n' a return).</summary>
        public static void HostType(string text) { _pendingText += text ?? ""; }

        /// <summary>Presses a virtual button by name (e.g. "Submit", "Cancel") for the next frame.</summary>
        public static void HostButton(string buttonName) { _pendingButtons.Add(buttonName); }

        /// <summary>Sets the keys that drive a virtual button ("Submit" and "Cancel" have the engine's defaults).</summary>
        public static void HostMapButton(string buttonName, params KeyCode[] keys) { _buttonKeys[buttonName] = keys ?? new KeyCode[0]; }

        /// <summary>Holds or releases a mouse button (0 left, 1 right, 2 middle) from the next frame.</summary>
        public static void HostMouseButton(int button, bool held)
        {
            if (held && !_mouseHolding[button]) _pendingMouseDown = true;
            _mouseHolding[button] = held;
        }

        /// <summary>Makes the fed input current for a new frame.</summary>
        internal static void BeginFrame()
        {
            var up = new HashSet<KeyCode>(_tapped.Where(k => !_holding.Contains(k)));
            up.UnionWith(_pendingUp);
            _up = up;
            _down = new HashSet<KeyCode>(_pendingDown);
            _held = new HashSet<KeyCode>(_holding);
            _held.UnionWith(_down);
            _tapped = new HashSet<KeyCode>(_down.Where(k => !_holding.Contains(k)));
            _pendingDown.Clear();
            _pendingUp.Clear();

            _buttonsUp = _buttonsDown;
            _buttonsDown = new HashSet<string>(_pendingButtons);
            _pendingButtons.Clear();

            _inputString = _pendingText;
            _pendingText = "";

            Array.Copy(_mouseHolding, _mouseHeld, 3);
            _mouseDownThisFrame = _pendingMouseDown;
            _pendingMouseDown = false;
        }

        // ---- Engine side ----

        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKey(KeyCode key) { return _held.Contains(key); }

        private static KeyCode[] KeysOf(string buttonName)
        {
            KeyCode[] keys;
            return _buttonKeys.TryGetValue(buttonName, out keys) ? keys : new KeyCode[0];
        }

        internal static bool GetButtonDown(string buttonName)
        {
            return _buttonsDown.Contains(buttonName) || KeysOf(buttonName).Any(GetKeyDown);
        }

        public static bool GetButton(string buttonName)
        {
            return _buttonsDown.Contains(buttonName) || KeysOf(buttonName).Any(GetKey);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return (_buttonsUp.Contains(buttonName) && !_buttonsDown.Contains(buttonName)) || KeysOf(buttonName).Any(k => _up.Contains(k));
        }

        public static bool anyKeyDown
        {
            get { return _down.Count > 0 || _buttonsDown.Count > 0 || _inputString.Length > 0 || _mouseDownThisFrame; }
        }

        public static string inputString { get { return _inputString; } }

        public static Vector3 mousePosition { get { return HostMousePosition; } }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && _mouseHeld[button]; }
    }

    public partial struct Resolution
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public int refreshRate { get; internal set; }
    }

    /// <summary>The display. The host sets its size and dpi.</summary>
    public static partial class Screen
    {
        private static int _width, _height;
        private static float _dpi;
        private static bool _fullScreen;

        static Screen() { Reset(); }

        internal static void Reset()
        {
            _width = 1920;
            _height = 1080;
            _dpi = 0f;
            _fullScreen = true;
        }

        /// <summary>Sets the screen (and display) size.</summary>
        public static void HostSetSize(int width, int height) { _width = width; _height = height; }

        /// <summary>Sets the dpi the screen reports (0, unknown, by default).</summary>
        public static void HostSetDpi(float dpi) { _dpi = dpi; }

        public static int width { get { return _width; } }
        public static int height { get { return _height; } }
        public static float dpi { get { return _dpi; } }

        public static bool fullScreen
        {
            get { return _fullScreen; }
            set { _fullScreen = value; }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = _width, height = _height, refreshRate = 60 }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            _width = width;
            _height = height;
            _fullScreen = fullscreen;
        }
    }

    /// <summary>The running player. It is never the editor.</summary>
    public static partial class Application
    {
        private static string _persistentDataPath;

        /// <summary>Always false: this is a player build (this opens the licence and device checks).</summary>
        public static bool isEditor { get { return false; } }

        /// <summary>From the environment variable UNITY_DATA, else a folder under the temp folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    var env = Environment.GetEnvironmentVariable("UNITY_DATA");
                    _persistentDataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity-data") : env;
                    Directory.CreateDirectory(_persistentDataPath);
                }
                return _persistentDataPath;
            }
        }

        /// <summary>Sets persistentDataPath (null: back to UNITY_DATA or the temp folder).</summary>
        public static void HostSetPersistentDataPath(string path) { _persistentDataPath = path; if (path != null) Directory.CreateDirectory(path); }

        /// <summary>True once the application asked to quit.</summary>
        public static bool HostQuitRequested { get; private set; }

        /// <summary>Raised when the application asks to quit.</summary>
        public static event Action HostQuit;

        public static void Quit()
        {
            HostQuitRequested = true;
            var h = HostQuit;
            if (h != null) h();
        }

        internal static void Reset() { HostQuitRequested = false; }
    }

    /// <summary>Log output, written to stderr. isDebugBuild is always false.</summary>
    public static partial class Debug
    {
        /// <summary>Raised for every message: (level "Log"/"Warning"/"Error"/"Exception", text).</summary>
        public static event Action<string, string> HostLogReceived;

        /// <summary>Always false: this is a release player build.</summary>
        public static bool isDebugBuild { get { return false; } }

        private static void Write(string level, string text)
        {
            Console.Error.WriteLine("[" + level + "] " + text);
            var h = HostLogReceived;
            if (h != null) h(level, text);
        }

        public static void Log(object message) { Write("Log", message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Write("Warning", message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Write("Error", message == null ? "Null" : message.ToString()); }
        public static void LogException(Exception exception) { Write("Exception", exception == null ? "Null" : exception.ToString()); }
    }

    /// <summary>Facts about the device; the host sets them.</summary>
    public static partial class SystemInfo
    {
        public static string HostDeviceModel = "Android TV Player";
        public static string HostOperatingSystem = "Android OS 9 / API-28";

        public static string deviceModel { get { return HostDeviceModel; } }
        public static string operatingSystem { get { return HostOperatingSystem; } }
    }

    public static partial class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}

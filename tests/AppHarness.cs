using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Business;
using Assets.Scripts.Controllers;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// Starts the application as example/ does, on the device and server stand-ins, from an empty
    /// configuration, and drives its frames.
    /// </summary>
    public sealed class AppHarness : IDisposable
    {
        private static ServerStandIn.Server _server;

        public const string DataFolder = "/sdcard/Android/data/com.elvenix.zmc4k/files";

        public DeviceStandIn.Device Device { get; private set; }
        public RootController Root { get; private set; }
        public static ServerStandIn.Server Server { get { return _server; } }

        /// <summary>build: the scene (example/'s application scene when null; its media-info test scene gives no RootController).</summary>
        public AppHarness(Action<DeviceStandIn.Device> setUp = null, Func<RootController> build = null)
        {
            if (_server == null)
            {
                _server = new ServerStandIn.Server();
                _server.Start(ServerStandIn.Server.DefaultDataFolder);
            }
            _server.ClearReceived();
            // ... and the server with its own data again (a test may have changed it).
            _server.Reload(ServerStandIn.Server.DefaultDataFolder);
            EngineHost.Reset();
            // A new process would start with no business state and an empty data folder.
            typeof(RenvetecBusiness).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(AuthSequence).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(Assets.Scripts.Controllers.Applications.RenvetecController).GetProperty("Instance").SetValue(null, null);
            // ... with no player of the network chosen yet ...
            typeof(RenvetecBusiness).Assembly.GetType("Assets.Scripts.Business.RenvetecRemoteControlClient").GetProperty("Target").SetValue(null, null);
            // ... and with no video playing (a test may end while one plays).
            Assets.Scripts.Business.Services.StartVideo.StartVideoService.UiMediaPath = null;
            Assets.Scripts.Business.Services.StartVideo.StartVideoService.UnityIsPaused = false;
            // ... and with no player chosen for the remote.
            typeof(RenvetecBusiness).Assembly.GetType("Assets.Scripts.Business.RenvetecRemoteControlClient").GetProperty("Target").SetValue(null, null);
            // The folders stay: the application creates them once per process.
            if (Directory.Exists(DataFolder))
                foreach (var file in Directory.GetFiles(DataFolder, "*", SearchOption.AllDirectories))
                    File.Delete(file);
            Device = new DeviceStandIn.Device();
            if (setUp != null) setUp(Device);
            Device.Install();
            Root = (build ?? Example.Scene.Build)();
        }

        public string Screen { get { return string.Join("\n", HostRenderer.VisibleTexts()); } }

        /// <summary>Runs frames until the condition holds, failing after 20 seconds.</summary>
        public void Until(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(20))
                    throw new TimeoutException("Waited for " + what + "; screen:\n" + Screen);
                Device.Step(0.05f);
                System.Threading.Thread.Sleep(2);
            }
        }

        public void UntilShown(string text) { Until(() => HostRenderer.VisibleTexts().Any(t => t.Contains(text)), "\"" + text + "\""); }

        public void Press(KeyCode key)
        {
            Input.HostPress(key);
            Device.Step(0.05f);
            Device.Step(0.05f);
        }

        /// <summary>Presses the key, once every half second, until the text shows.</summary>
        public void PressUntilShown(KeyCode key, string text)
        {
            Until(() =>
            {
                if (HostRenderer.VisibleTexts().Any(t => t.Contains(text))) return true;
                Press(key);
                for (var i = 0; i < 10; i++) Device.Step(0.05f);
                return HostRenderer.VisibleTexts().Any(t => t.Contains(text));
            }, "\"" + text + "\"");
        }

        public T Find<T>() where T : Component { return Root.Canvas.GetComponentInChildren<T>(); }

        public void Dispose()
        {
            Device.Uninstall();
            EngineHost.Reset();
        }
    }
}

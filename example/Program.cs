/*
 * Runs the application from a console. Main starts ServerStandIn.Server and DeviceStandIn.Device,
 * picks the persistent data folder, then builds either the main scene through Scene or the
 * media-info test screen through TestMediaInfoScene. It then loops: two seconds of 50 ms device
 * steps, a printout of the visible texts when they change, and one console line turned into key
 * presses, a Cancel button or typed text. Both builders create their objects under an inactive
 * root and activate it last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Components;
using Assets.Scripts.Components.ScreenSaver;
using Assets.Scripts.Components.StatusMessage;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The root scene objects that RootController expects, built as the engine would load them.
    /// </summary>
    public static class Scene
    {
        public static RootController Build()
        {
            var root = new GameObject("Root");
            // Kept inactive while components are added and wired, so their Awake and OnEnable run
            // only at the final SetActive(true), with every reference already set.
            root.SetActive(false);

            // Lives outside the root, so it is active from the start and unaffected by the root's
            // activation.
            var eventSystem = new GameObject("EventSystem");
            var system = eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<StandaloneInputModule>();

            var canvas = Child(root, "Canvas").AddComponent<Canvas>();
            // Only Canvas gets a GraphicRaycaster, so pointer events reach its children and not
            // those of CanvasGrid.
            canvas.gameObject.AddComponent<GraphicRaycaster>();
            var canvasGrid = Child(root, "CanvasGrid").AddComponent<Canvas>();

            var controller = root.AddComponent<RootController>();
            controller.EventSystem = system;
            controller.Canvas = canvas;
            controller.CanvasGrid = canvasGrid;
            controller.NotifierContainer = Child(canvas.gameObject, "NotifierContainer");
            controller.LoadingBar = Child(canvas.gameObject, "LoadingBar").AddComponent<Image>();
            var warner = Child(canvas.gameObject, "NoInternetWarner");
            var message = Child(warner, "Message").AddComponent<Text>();
            message.text = "Messages.NoInternet";
            message.gameObject.AddComponent<LocalizationComponent>();
            // The warner's CanvasGroup and MessageText are assigned right after AddComponent,
            // while the root is still inactive.
            controller.NoInternetWarnerComponent = warner.AddComponent<NoInternetWarnerComponent>();
            controller.NoInternetWarnerComponent.CanvasGroup = warner.AddComponent<CanvasGroup>();
            controller.NoInternetWarnerComponent.MessageText = message;
            UnityEngine.Object.Destroy(controller.ExternalScreenSaverManagerComponent.gameObject);
            root.AddComponent<ExternalScreenSaverManagerComponent>();
            Child(root, "ApplicationContext").AddComponent<ApplicationContext>();

            root.SetActive(true);
            return controller;
        }

        /// <summary>
        /// Creates a named empty object under parent; callers add whatever components they need.
        /// </summary>
        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }
    }

    /// <summary>
    /// The objects of the media-info test scene (TestMediaInfoComponent's own scene): its three
    /// views with their texts and buttons, the line and button prefabs as views.
    /// </summary>
    public static class TestMediaInfoScene
    {
        public static TestMediaInfoComponent Build()
        {
            // The media server whose settings the screen reads: the stand-in on this machine.
            var configuration = Assets.Scripts.Business.RenvetecBusiness.Instance.Configuration;
            // Fills in the server address only when none is configured, so an existing address and
            // port stay untouched.
            if (string.IsNullOrEmpty(configuration.Ip))
            {
                configuration.Ip = "127.0.0.1";
                configuration.Port = 8585;
            }

            var root = new GameObject("TestMediaInfo");
            root.SetActive(false);
            var eventSystem = new GameObject("EventSystem");
            var system = eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<StandaloneInputModule>();
            root.AddComponent<Canvas>();

            // MenuView, ButtonsContainer, the three texts and the views are read right after
            // AddComponent, so the component must set them when it is created.
            var screen = root.AddComponent<TestMediaInfoComponent>();
            var oneShot = Button(screen.MenuView, "One shot", screen.InitOneShotView);
            screen.ButtonsContainer.transform.SetParent(screen.MenuView.transform);
            // The list button prefab is instantiated as a child of ButtonsContainer, and its click
            // opens the details view.
            screen.ButtonPrefab = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("TestMediaInfo/Button"), screen.ButtonsContainer.transform);
            screen.ButtonPrefab.GetComponent<Button>().onClick.AddListener(screen.InitDetailsView);
            foreach (var text in new[] { screen.PathText, screen.ExpectedResultText, screen.TrueResultText })
                text.transform.SetParent(screen.DetailsView.transform);
            Button(screen.DetailsView, "Back", screen.BackToMenuView);
            Button(screen.OneShotView, "Back", screen.BackToMenuView);
            // Only loaded, not instantiated; the component keeps the asset itself.
            screen.OutputOneShotPrefab = Resources.Load<GameObject>("TestMediaInfo/OutputOneShot");

            root.SetActive(true);
            // Selected after activation, so keyboard navigation with :up, :down and :enter starts
            // on the One shot button.
            system.SetSelectedGameObject(oneShot);
            return screen;
        }

        /// <summary>
        /// Builds a UI button named after caption, with a child Text label showing it, and hooks
        /// onClick to the button.
        /// </summary>
        private static GameObject Button(GameObject parent, string caption, UnityEngine.Events.UnityAction onClick)
        {
            var button = new GameObject(caption);
            button.transform.SetParent(parent.transform);
            button.AddComponent<Button>().onClick.AddListener(onClick);
            var label = new GameObject("Text");
            label.transform.SetParent(button.transform);
            label.AddComponent<Text>().text = caption;
            return button;
        }
    }

    public static class Program
    {
        /// <summary>
        /// Console words for single key presses. The lookup uses the trimmed line, so spaces around
        /// a word are allowed.
        /// </summary>
        private static readonly Dictionary<string, KeyCode> Keys = new Dictionary<string, KeyCode>
        {
            { ":up", KeyCode.UpArrow }, { ":down", KeyCode.DownArrow }, { ":left", KeyCode.LeftArrow },
            { ":right", KeyCode.RightArrow }, { ":enter", KeyCode.Return }, { ":esc", KeyCode.Escape },
        };

        /// <summary>
        /// No argument: the application. "test-media-info FOLDER": the media-info test screen, on a
        /// NAS whose shares are FOLDER's subfolders (its samples under FOLDER/Films/Samples/...).
        /// </summary>
        public static void Main(string[] args)
        {
            var server = new ServerStandIn.Server();
            server.Start(ServerStandIn.Server.DefaultDataFolder);
            var device = new DeviceStandIn.Device();
            device.Install();
            // UNITY_DATA wins when set; otherwise data goes to a media-center-data folder in the
            // temp directory.
            Application.HostSetPersistentDataPath(Environment.GetEnvironmentVariable("UNITY_DATA")
                ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "media-center-data"));

            if (args.Length > 0 && args[0] == "test-media-info")
            {
                // Without a folder argument StorageRoot is null; a relative folder is made
                // absolute against the current directory.
                device.StorageRoot = args.Length > 1 ? System.IO.Path.GetFullPath(args[1]) : null;
                TestMediaInfoScene.Build();
            }
            else
                Scene.Build();
            Console.WriteLine("Type a line: :up :down :left :right :enter :esc :cancel :f6 :wait, digits, or text. :quit ends.");
            var shown = "";
            // Ends when the application asks to quit, on :quit, or when input ends and ReadLine
            // returns null.
            while (!Application.HostQuitRequested)
            {
                // Two seconds of frames, in real time as on the player.
                for (var frame = 0; frame < 40; frame++)
                {
                    device.Step(0.05f);
                    System.Threading.Thread.Sleep(50);
                }
                // Printed only when it differs from the last printout, so a wait with no change
                // prints nothing new.
                var texts = string.Join(Environment.NewLine, HostRenderer.VisibleTexts());
                if (texts != shown)
                {
                    Console.WriteLine("----");
                    Console.WriteLine(texts);
                    shown = texts;
                }
                Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null || line == ":quit")
                    break;
                // Anything not matched below is typed as text, including unknown colon words such
                // as :foo and digits with spaces around them. Only :wait sends nothing.
                KeyCode key;
                if (Keys.TryGetValue(line.Trim(), out key))
                    Input.HostPress(key);
                else if (line.Trim() == ":cancel")
                    Input.HostButton("Cancel");
                else if (line.Trim() == ":f6")
                    Input.HostPress(KeyCode.F6);
                else if (line.Length > 0 && line.All(char.IsDigit))
                {
                    // Digits are pressed one a frame, and typed into a selected field.
                    foreach (var digit in line)
                    {
                        // KeyCode.Alpha0 to Alpha9 are consecutive, so '7' - '0' = 7 gives Alpha7.
                        // For input 42 the loop presses Alpha4, types 4 and steps a frame, then
                        // does the same for 2.
                        Input.HostPress(KeyCode.Alpha0 + (digit - '0'));
                        Input.HostType(digit.ToString());
                        device.Step(0.05f);
                    }
                }
                else if (line.Trim() != ":wait")
                    Input.HostType(line);
            }
            // Reached by either way out of the loop, so the server is stopped in both cases.
            Console.WriteLine("Quit.");
            server.Stop();
        }
    }
}

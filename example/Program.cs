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
            root.SetActive(false);

            var eventSystem = new GameObject("EventSystem");
            var system = eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<StandaloneInputModule>();

            var canvas = Child(root, "Canvas").AddComponent<Canvas>();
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
            controller.NoInternetWarnerComponent = warner.AddComponent<NoInternetWarnerComponent>();
            controller.NoInternetWarnerComponent.CanvasGroup = warner.AddComponent<CanvasGroup>();
            controller.NoInternetWarnerComponent.MessageText = message;
            root.AddComponent<ExternalScreenSaverManagerComponent>();
            Child(root, "ApplicationContext").AddComponent<ApplicationContext>();

            root.SetActive(true);
            return controller;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }
    }

    public static class Program
    {
        private static readonly Dictionary<string, KeyCode> Keys = new Dictionary<string, KeyCode>
        {
            { ":up", KeyCode.UpArrow }, { ":down", KeyCode.DownArrow }, { ":left", KeyCode.LeftArrow },
            { ":right", KeyCode.RightArrow }, { ":enter", KeyCode.Return }, { ":esc", KeyCode.Escape },
        };

        public static void Main(string[] args)
        {
            var server = new ServerStandIn.Server();
            server.Start(ServerStandIn.Server.DefaultDataFolder);
            var device = new DeviceStandIn.Device();
            device.Install();
            Application.HostSetPersistentDataPath(Environment.GetEnvironmentVariable("UNITY_DATA")
                ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "media-center-data"));

            Scene.Build();
            Console.WriteLine("Type a line: :up :down :left :right :enter :esc :cancel :f6 :wait, digits, or text. :quit ends.");
            var shown = "";
            while (!Application.HostQuitRequested)
            {
                // Two seconds of frames, in real time as on the player.
                for (var frame = 0; frame < 40; frame++)
                {
                    device.Step(0.05f);
                    System.Threading.Thread.Sleep(50);
                }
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
                        Input.HostPress(KeyCode.Alpha0 + (digit - '0'));
                        Input.HostType(digit.ToString());
                        device.Step(0.05f);
                    }
                }
                else if (line.Trim() != ":wait")
                    Input.HostType(line);
            }
            Console.WriteLine("Quit.");
            server.Stop();
        }
    }
}

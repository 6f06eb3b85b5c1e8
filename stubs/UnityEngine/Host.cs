// Part of the engine stand-in (UnityEngine): what a host (the example program, the tests) drives:
// the player loop, the reset between runs, application messages, and a plain text renderer.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>The player loop, driven by the host.</summary>
    public static partial class EngineHost
    {
        /// <summary>
        /// Runs one frame of deltaTime seconds: time advances, the fed input becomes current, the
        /// event system handles keys, new components get Start, then Update, coroutines and
        /// invokes, LateUpdate, end-of-frame coroutines, and the destroys of the frame.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            Engine.RunStarts();
            EventSystem.Process();
            Engine.RunUpdate("Update");
            Coroutines.RunFramePhase();
            Engine.RunInvokes();
            Engine.RunUpdate("LateUpdate");
            Coroutines.RunEndOfFramePhase();
            Engine.RunDestroys();
        }

        /// <summary>Runs frames of deltaTime seconds until the given seconds of game time have passed.</summary>
        public static void Run(float seconds, float deltaTime)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-6f) Step(deltaTime);
        }

        /// <summary>
        /// Clears all engine state: objects (they now compare equal to null, with no messages),
        /// coroutines, invokes, time, input, screen, EventSystem.current, loaded resources,
        /// recorded scene loads and the quit flag. The resources root, the device handler and
        /// the data path stay as the host set them.
        /// </summary>
        public static void Reset()
        {
            Engine.ResetScene();
            Coroutines.Reset();
            Time.Reset();
            Input.ResetState();
            Screen.Reset();
            EventSystem.Reset();
            Resources.Reset();
            Application.Reset();
            SceneManagement.SceneManager.HostLoadedScenes.Clear();
            Cursor.visible = true;
            Random.Reset(0);
        }

        /// <summary>Sends OnApplicationPause(paused) to every component on an active object.</summary>
        public static void SendApplicationPause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }

        /// <summary>Sends OnApplicationFocus(focused) to every component on an active object.</summary>
        public static void SendApplicationFocus(bool focused) { Engine.Broadcast("OnApplicationFocus", focused); }
    }

    /// <summary>A plain renderer: the texts the active UI shows, in hierarchy order.</summary>
    public static partial class HostRenderer
    {
        /// <summary>Every active object, root by root in creation order, depth first in sibling order.</summary>
        internal static IEnumerable<GameObject> ActiveObjects()
        {
            return Engine.Roots().OrderBy(g => g._order).SelectMany(r => Engine.Walk(r, false));
        }

        /// <summary>
        /// The non-empty texts of the enabled Text, TextMeshProUGUI and InputField components (an
        /// input field shows its text, or its placeholder when empty) on active objects, skipping
        /// what is under a disabled Canvas or a transparent CanvasGroup.
        /// </summary>
        public static List<string> VisibleTexts()
        {
            var result = new List<string>();
            var skip = new HashSet<Component>();
            foreach (var root in Engine.Roots().OrderBy(g => g._order)) Visit(root, result, skip);
            return result;
        }

        private static void Visit(GameObject go, List<string> result, HashSet<Component> skip)
        {
            if (go._destroyed || !go._activeSelf) return;
            var canvas = go.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) return;
            var group = go.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0f) return;
            foreach (var c in go._components.ToList())
            {
                if (c._destroyed || skip.Contains(c)) continue;
                var b = c as Behaviour;
                if (b != null && !b.enabled) continue;
                string text = null;
                if (c is InputField f)
                {
                    if (f.textComponent != null) skip.Add(f.textComponent);
                    if (f.placeholder != null) skip.Add(f.placeholder);
                    text = f.text;
                    if (string.IsNullOrEmpty(text) && f.placeholder is Text p && p.enabled) text = p.text;
                }
                else if (c is Text t) text = t.text;
                else if (c is TMPro.TextMeshProUGUI tmp) text = tmp.text;
                if (!string.IsNullOrEmpty(text)) result.Add(text);
            }
            foreach (var child in go.transform._children.ToList()) Visit(child._gameObject, result, skip);
        }
    }
}

// Part of the engine stand-in (UnityEngine.SceneManagement): scene loads are only recorded.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        /// <summary>The scene names asked for, in order (objects are not cleared).</summary>
        public static readonly List<string> HostLoadedScenes = new List<string>();

        public static void LoadScene(string sceneName) { HostLoadedScenes.Add(sceneName); }
    }
}

using UnityEngine;

namespace Assets.Scripts.Helpers
{
    public static class ApplicationHelper
    {
        /// <summary>
        /// True only inside the engine's editor; a player build always answers false.
        /// </summary>
        public static bool IsRunningInEditor
        {
            get { return Application.isEditor; }
        }
    }
}

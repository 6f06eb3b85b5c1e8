namespace Assets.Scripts.Helpers
{
    public static class PlatformHelper
    {
        /// <summary>
        /// Platform name sent to the update server; the application only runs on the Android
        /// based players.
        /// </summary>
        public static string Platform
        {
            get { return "Android"; }
        }
    }
}

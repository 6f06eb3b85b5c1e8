namespace Assets.Scripts.Business.Services.StartVideo
{
    /// <summary>
    /// State shared with the player while a video plays outside the application: UnityIsPaused is
    /// set before the launch and cleared when the application comes back from the player
    /// (RootController.OnApplicationPause(false)).
    /// </summary>
    public static class StartVideoService
    {
        private static readonly object Lock = new object();
        private static bool _unityIsPaused;
        private static string _uiMediaPath;

        public static bool UnityIsPaused
        {
            get { lock (Lock) { return _unityIsPaused; } }
            set { lock (Lock) { _unityIsPaused = value; } }
        }

        /// <summary>
        /// The path of the media as shown to the user, while it plays.
        /// </summary>
        public static string UiMediaPath
        {
            get { lock (Lock) { return _uiMediaPath; } }
            set { lock (Lock) { _uiMediaPath = value; } }
        }
    }
}

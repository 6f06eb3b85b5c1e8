namespace Assets.Scripts.Components.ScreenSaver
{
    /// <summary>
    /// A screen shown while the player is idle (screensaver, animated background).
    /// </summary>
    public interface IScreenSaverComponent
    {
        ScreenSaverState State { get; }

        /// <summary>
        /// Starts leaving: Killing until it is gone, then Killed.
        /// </summary>
        void Kill();
    }
}

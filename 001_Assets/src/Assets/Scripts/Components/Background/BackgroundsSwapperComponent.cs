using UnityEngine.Video;

namespace Assets.Scripts.Components.Background
{
    /// <summary>
    /// The background of the media center: a picture, or an animated background video playing in
    /// place of it.
    /// </summary>
    public class BackgroundsSwapperComponent : BackgroundManagerComponent
    {
        public VideoPlayer VideoPlayer;

        /// <summary>
        /// The file of the animated background playing; null when a picture is shown.
        /// </summary>
        public string CurrentPlayingVideoPath { get; private set; }

        public void SetAnimatedBackground(string title, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                StopAnimatedBackground();
                return;
            }

            if (path == CurrentPlayingVideoPath)
            {
                return;
            }

            CurrentPlayingVideoPath = path;
            VideoPlayer.gameObject.name = title ?? string.Empty;
            VideoPlayer.url = path;
            VideoPlayer.Play();
        }

        private void StopAnimatedBackground()
        {
            CurrentPlayingVideoPath = null;
            VideoPlayer.Stop();
        }
    }
}

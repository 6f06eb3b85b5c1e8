namespace Assets.Scripts.Components
{
    /// <summary>
    /// Durations as shown on the tiles and the synopsis.
    /// </summary>
    public static class RuntimeToString
    {
        /// <summary>
        /// A movie runtime in minutes: 45 gives "45 min", 117 gives "1h57"; nothing for 0.
        /// </summary>
        public static string FormatForMovie(int minutes)
        {
            if (minutes <= 0)
            {
                return string.Empty;
            }
            if (minutes < 60)
            {
                return minutes + " min";
            }
            return (minutes / 60) + "h" + (minutes % 60).ToString("00");
        }

        /// <summary>
        /// A track duration in seconds: 245 gives "4:05", 7020 gives "1:57:00".
        /// </summary>
        public static string FormatForTracks(int seconds)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            int hours = seconds / 3600;
            int minutes = (seconds % 3600) / 60;
            int rest = seconds % 60;
            if (hours > 0)
            {
                return hours + ":" + minutes.ToString("00") + ":" + rest.ToString("00");
            }
            return minutes + ":" + rest.ToString("00");
        }
    }
}

namespace Assets.Scripts.Models
{
    /// <summary>
    /// Sizes a theme asks for the synopsis pictures.
    /// </summary>
    public class SynopsisSettings
    {
        public int PosterWidth { get; set; }

        public int PosterHeight { get; set; }

        public int BackgroundWidth { get; set; }

        public int BackgroundHeight { get; set; }
    }
}

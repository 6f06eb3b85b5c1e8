namespace Assets.Scripts.Components
{
    /// <summary>
    /// The grid of a scroll menu: columns, button size and the margins around and between them.
    /// </summary>
    public class ScrollLayout
    {
        public int ColumnNumber { get; set; }

        public float ButtonWidth { get; set; }

        public float ButtonHeight { get; set; }

        public float ButtonHorizontalMargin { get; set; }

        /// <summary>
        /// Vertical space between two rows.
        /// </summary>
        public float Interligne { get; set; }

        public float LeftMargin { get; set; }

        public float TopMargin { get; set; }
    }
}

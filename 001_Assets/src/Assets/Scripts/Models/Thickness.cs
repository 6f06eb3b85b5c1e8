namespace Assets.Scripts.Models
{
    /// <summary>
    /// Four margins, in the order left, top, right, bottom.
    /// </summary>
    public class Thickness
    {
        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public Thickness()
        {
        }

        public Thickness(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}

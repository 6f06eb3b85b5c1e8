using System.Linq;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// A technical logo (codec, resolution, container...): the sprite shown for the values it
    /// stands for.
    /// </summary>
    public class TechnicalLogo
    {
        public string SpriteName { get; set; }

        /// <summary>
        /// The values, lower case, shown with this logo.
        /// </summary>
        public string[] Values { get; set; }

        public bool Match(string value)
        {
            return value != null && Values != null && Values.Any(k => k == value.ToLowerInvariant());
        }
    }
}

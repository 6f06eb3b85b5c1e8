using System.Collections.Generic;

namespace Assets.Scripts.Theme
{
    /// <summary>
    /// A theme as read from its JSON resource ("Themes/&lt;theme&gt;").
    /// </summary>
    public class ThemeDefinition
    {
        public List<ThemeBackground> Backgrounds { get; set; }

        public ThemeSynopsisDefinition MovieSynopsis { get; set; }

        public ThemeSynopsisDefinition TvShowSynopsis { get; set; }

        public ThemeShowcaseMenuDefinition ShowcaseMenu { get; set; }
    }

    /// <summary>
    /// The background of the menus of one code ("Any" for the others).
    /// </summary>
    public class ThemeBackground
    {
        public string MenuCode { get; set; }

        public string Background { get; set; }
    }

    public class ThemeSynopsisDefinition
    {
        /// <summary>
        /// "from_to": the panel's height without overscan and with the largest one.
        /// </summary>
        public string VerticalPosition { get; set; }
    }

    public class ThemeShowcaseMenuDefinition
    {
        public float ShowcaseSelectorPixelPerUnitMultiplier { get; set; }

        public float ModulesSelectorPixelPerUnitMultiplier { get; set; }
    }
}

using System.Collections.Generic;
using Assets.Scripts.Models;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Layout of one theme variation (read from its JSON): the package of pictures it uses, the
    /// size and look of each menu, and the synopsis picture sizes.
    /// </summary>
    public class ThemeSettings
    {
        public string AssetsPackageName { get; set; }

        public List<MenuSettings> MenuSettings { get; set; }

        public SynopsisSettings MovieSynopsisSettings { get; set; }

        public SynopsisSettings TVEpisodeSynopsisSettings { get; set; }
    }
}

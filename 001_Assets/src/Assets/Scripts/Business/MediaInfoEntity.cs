using System.Collections.Generic;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// A MediaInfo report: the properties of the general part, of the video and of the menu, and
    /// of each audio and text track by its position.
    /// </summary>
    public class MediaInfoEntity
    {
        public Dictionary<string, string> GeneralProperties { get; set; }

        public Dictionary<string, string> VideoProperties { get; set; }

        public Dictionary<string, string> MenuProperties { get; set; }

        public Dictionary<int, Dictionary<string, string>> AudioProperties { get; set; }

        public Dictionary<int, Dictionary<string, string>> TextProperties { get; set; }
    }
}

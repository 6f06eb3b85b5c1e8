using System.Collections.Generic;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The technical logos of the additional item types (a media's special edition), by the name
    /// shown for them; the sprite is a header of "component/Themes/Headers/".
    /// </summary>
    public static class MediaDictionary
    {
        public static readonly Dictionary<string, TechnicalLogo> AdditionalItemTypeList = new Dictionary<string, TechnicalLogo>
        {
            { "4K", new TechnicalLogo { SpriteName = "4K", Values = new[] { "_4k" } } },
        };
    }
}

/*
 * Deserialized by JsonReader from the changelog response. Each section string lists its entries
 * separated by '\n', and each entry is rendered as one line.
 */
namespace Assets.Scripts.Components.Update
{
    /// <summary>
    ///     Represents a changelog sent by API.
    /// </summary>
    public class ChangelogModel
    {
        #region PROPERTIES

        public string Title { get; set; }

        public string Features { get; set; }

        public string Improvements { get; set; }

        public string Fixes { get; set; }

        public string Various { get; set; }

        #endregion
    }
}

namespace Assets.Scripts.Components
{
    /// <summary>
    /// One tile of a showcase module: its title, the hash of its picture and the item it opens.
    /// </summary>
    public class ShowcaseModuleElement
    {
        public string Title { get; set; }

        public string Image { get; set; }

        public Renvetec.Api.Common.Button Media { get; set; }
    }
}

namespace Assets.Scripts.Models
{
    /// <summary>
    /// Layout of a paged menu: the margin around each button.
    /// </summary>
    public class PageMenuSettings
    {
        public Thickness Margin { get; set; }
    }
}

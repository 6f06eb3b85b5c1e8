namespace Assets.Scripts.Models.MenuBar
{
    /// <summary>
    /// How a menu bar item is drawn and used.
    /// </summary>
    public enum MenuBarItemTypes
    {
        Button,
        Toggle,
        Input,
        SlideshowSpeedButton,
        SlideshowTransitionTypeButton,
        SortButton
    }
}

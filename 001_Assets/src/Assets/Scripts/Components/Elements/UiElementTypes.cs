namespace Assets.Scripts.Components.Elements
{
    /// <summary>
    /// The kind of row a settings UiElement is shown as.
    /// </summary>
    public enum UiElementTypes
    {
        Header,
        Label,
        Button,
        Dropdown,
        Slider,
        Toggle
    }
}

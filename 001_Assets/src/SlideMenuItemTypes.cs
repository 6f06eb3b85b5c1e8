/// <summary>
/// Slide menu item kinds: a button or a plain text entry.
/// </summary>
public enum SlideMenuItemTypes
{
    Button,
    Text
}

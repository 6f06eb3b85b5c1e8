/*
 * Screen saver states; Normal is 0, the default enum value.
 */
namespace Assets.Scripts.Components.ScreenSaver
{
    public enum ScreenSaverState
    {
        Normal = 0,
        Killing,
        Killed
    }
}

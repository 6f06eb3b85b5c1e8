/*
 * Four playback routes, with Natif first, so it is the default.
 */
namespace Assets.Scripts.Business
{
    public enum PlayType
    {
        Natif,
        Stream,
        Remote,
        Smb
    }
}

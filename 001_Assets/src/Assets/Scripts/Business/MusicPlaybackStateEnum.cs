/*
 * Music playback states: Stopped, the zero default, then Playing and Paused.
 */
namespace Assets.Scripts.Business
{
    public enum MusicPlaybackStateEnum
    {
        Stopped,
        Playing,
        Paused
    }
}

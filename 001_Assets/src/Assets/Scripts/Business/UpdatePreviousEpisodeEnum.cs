/*
 * Choice for updating the previous episode: ask, always or never.
 */
namespace Assets.Scripts.Business
{
    public enum UpdatePreviousEpisodeEnum
    {
        Ask,
        Always,
        Never
    }
}

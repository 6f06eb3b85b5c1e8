/*
 * Three watch states; ApiHelper folds the Renvetec Regular state into Unseen here.
 */
namespace Assets.Scripts.API
{
    public enum SeenState
    {
        Seen,
        Ongoing,
        Unseen
    }
}

namespace Renvetec.Api.Common
{
    public enum SeenState
    {
        Regular,
        Seen,
        Ongoing,
        Unseen,

        // Second name of the same value.
        Started = Ongoing,
    }
}

namespace Renvetec.Api.Common
{
    /// <summary>
    /// One result of a rescrap search.
    /// </summary>
    public class SearchEntity
    {
    }
}

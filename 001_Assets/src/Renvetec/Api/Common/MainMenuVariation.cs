namespace Renvetec.Api.Common
{
    /// <summary>
    /// Compared by name with the stored setting, so the spelling of each member is the stored one.
    /// </summary>
    public enum MainMenuVariation
    {
        Landscape,
        Portait,
        showcase,
        GoogleTV,
    }
}

namespace Renvetec.Api.Common
{
    /// <summary>
    /// Menus that are loaded by name.
    /// </summary>
    public enum MenuName
    {
        Movies,
    }
}

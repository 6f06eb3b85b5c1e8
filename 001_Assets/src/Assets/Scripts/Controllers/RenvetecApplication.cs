namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// The application the root controller opens once the licence is valid.
    /// </summary>
    public enum RenvetecApplication
    {
        RenvetecMediaCenter,
        RenvetecExplorer
    }
}

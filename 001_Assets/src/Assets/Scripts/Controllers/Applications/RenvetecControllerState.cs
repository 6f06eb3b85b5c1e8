namespace Assets.Scripts.Controllers.Applications
{
    /// <summary>
    /// What the media center is doing: Idle when no menu or synopsis is opening.
    /// </summary>
    public enum RenvetecControllerState
    {
        Idle,
        LoadingMenu,
        LoadingMedia
    }
}

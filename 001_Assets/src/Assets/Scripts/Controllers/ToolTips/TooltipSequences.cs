namespace Assets.Scripts.Controllers.ToolTips
{
    /// <summary>
    /// Help sequences shown once; their names are stored in the configuration when done.
    /// </summary>
    public enum TooltipSequences
    {
        RemoteHelpers,
        HelpLeftRightButton,
        NewBluRayMenu
    }
}

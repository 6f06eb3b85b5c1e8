namespace Assets.Scripts.Business
{
    /// <summary>
    /// Whether a Blu-ray starts on its disc menu; Undefined asks the user.
    /// </summary>
    public enum BluRayLaunchMenuBehaviourEnum
    {
        Undefined,
        Enable,
        Disable
    }
}

namespace Assets.Scripts.Controllers.ToolTips
{
    /// <summary>
    /// Help pages. The remote pages are named after the remote model the player reports, with
    /// 1 and 2 for the first and second page.
    /// </summary>
    public enum WizardEnum
    {
        LeftRightButtons,
        ZAP0051,
        ZAP0052,
        ZAP0061,
        ZAP0062,
        ZAP0071,
        ZAP0072
    }
}

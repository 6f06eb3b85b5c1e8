namespace Assets.Scripts.Helpers.BrowsingHelpers
{
    /// <summary>
    /// Browsing failures; each name is also the translation key "BrowsingError.&lt;name&gt;".
    /// </summary>
    public enum BrowsingError
    {
        FirmwareNotFound = 1,
        OldFirmware = 2
    }
}

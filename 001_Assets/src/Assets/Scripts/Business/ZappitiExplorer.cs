namespace Assets.Scripts.Business
{
    /// <summary>
    /// File-explorer knowledge of disc structures.
    /// </summary>
    public static class ZappitiExplorer
    {
        /// <summary>
        /// The disc structure a folder holds: a DVD (VIDEO_TS) or a Blu-ray (BDMV).
        /// </summary>
        public enum StructureType
        {
            None,
            DVD,
            BDMV
        }
    }
}

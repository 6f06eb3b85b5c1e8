namespace Assets.Scripts.Helpers.PathHelpers
{
    public static class PathHelperFactory
    {
        /// <summary>
        /// The player mounts network shares through its firmware.
        /// </summary>
        public static AbstractPathHelper Create()
        {
            return new PlayerPathHelper();
        }
    }
}

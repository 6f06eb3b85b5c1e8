namespace Assets.Scripts.Components
{
    public static class UnityVersion
    {
        /// <summary>
        /// The version of this build of the application, compared with the published ones.
        /// </summary>
        public const string Version = "1.0.0";
    }
}

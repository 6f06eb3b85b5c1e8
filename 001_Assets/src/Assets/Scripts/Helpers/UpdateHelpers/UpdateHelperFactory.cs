namespace Assets.Scripts.Helpers.UpdateHelpers
{
    public static class UpdateHelperFactory
    {
        /// <summary>
        /// The update helper of the media center itself.
        /// </summary>
        public static UpdateHelper Create()
        {
            return new UpdateHelper();
        }
    }
}

namespace Renvetec.Api.Common.Models
{
    /// <summary>
    /// The user's settings as the media server stores them.
    /// </summary>
    public class Settings
    {
        public string Language { get; set; }

        public string Theme { get; set; }

        /// <summary>
        /// Name of a MainMenuVariation member.
        /// </summary>
        public string MainMenuVariation { get; set; }

        /// <summary>
        /// Name of a BluRayLaunchMenuBehaviourEnum member.
        /// </summary>
        public string BluRayMenuLaunchBehaviour { get; set; }

        /// <summary>
        /// The media folders of the collection.
        /// </summary>
        public Folder[] Folders { get; set; }

        public bool ScanAtLauch { get; set; }

        public bool IsRenameAsked { get; set; }

        public bool HeaderOnMovie { get; set; }

        public bool HasAReflection { get; set; }

        public bool IsAnimatedBackgroundEnabledByDefault { get; set; }

        public bool NextEpisode { get; set; }

        public bool SeenStateAuto { get; set; }
    }
}

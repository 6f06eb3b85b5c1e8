using Assets.Scripts.Business;

namespace Assets.Scripts.Business
{
    public enum SlideshowStateEnum
    {
        /// <summary>
        /// Nothing happens
        /// </summary>
        None,
        /// <summary>
        /// Pauses the current animation
        /// </summary>
        Paused,
        /// <summary>
        /// Starts the slideshow
        /// </summary>
        Running,
        /// <summary>
        /// Fades out the current image
        /// </summary>
        FadingOut,
        /// <summary>
        /// Fades in the current image
        /// </summary>
        FadingIn,
        /// <summary>
        /// Fedas out the current image, fades in the next one
        /// </summary>
        FadingToNext,
        /// <summary>
        /// Fades out the current image, fades in the previous one
        /// </summary>
        FadingToPrevious
    }
}

namespace Assets.Scripts.Business
{
    public enum SlideshowTransitionTypeEnum
    {
        /// <summary>
        /// When a picture is done it goes to the next one with no transition breaks
        /// </summary>
        NoTransition,
        /// <summary>
        /// When a picture is done is fades in/out to the next one
        /// </summary>
        SequentialFade,
        /// <summary>
        /// The pictures zoom in and out each other in parrallel
        /// </summary>
        DynamicalZoom
    }
}

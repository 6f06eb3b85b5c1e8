/*
 * Three slideshow speeds, with Fast at zero as the default.
 */
namespace Assets.Scripts.Business
{
    public enum SlideshowSpeedEnum
    {
        Fast,
        Normal,
        Slow
    }
}

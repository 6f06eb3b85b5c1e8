/*
 * Slide display states: hidden or visible, and fading in or out.
 */
namespace Assets.Scripts.Business
{
    public enum SlideStateEnum
    {
        Hidden,
        Visible,
        FadeIn,
        FadeOut
    }
}

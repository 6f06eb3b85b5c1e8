/*
 * Press state of a touch button: none, short or long.
 */
namespace Assets.Scripts.Components
{
    public enum TouchButtonState
    {
        Neutral,
        ShortPressed,
        LongPressed
    }
}

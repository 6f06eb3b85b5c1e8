/*
 * Three selection states for a button: unselected, highlighted and selected.
 */
namespace Assets.Scripts.Business
{
    public enum ButtonStatusEnum
    {
        Unselected,
        Highlighted,
        Selected
    }
}

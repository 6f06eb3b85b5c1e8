/*
 * Event-system handler for a right pointer release, given PointerEventData.
 */
using UnityEngine.EventSystems;

public interface IRightPointerUpHandler : IEventSystemHandler
{
    void OnRightPointerUp(PointerEventData data);
}

/*
 * Event-system handler for a right pointer press, given PointerEventData.
 */
using UnityEngine.EventSystems;

public interface IRightPointerDownHandler : IEventSystemHandler
{
    void OnRightPointerDown(PointerEventData data);
}

/*
 * Event-system handler for right pointer clicks, called with PointerEventData.
 */
using UnityEngine.EventSystems;

public interface IRightPointerClickHandler : IEventSystemHandler
{
    void OnRightPointerClick(PointerEventData data);
}

/*
 * Event-system handler for a middle pointer press, given PointerEventData.
 */
using UnityEngine.EventSystems;

public interface IMiddlePointerDownHandler : IEventSystemHandler
{
    void OnMiddlePointerDown(PointerEventData data);
}

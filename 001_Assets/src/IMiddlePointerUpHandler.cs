/*
 * Event-system handler for a middle pointer release, given PointerEventData.
 */
using UnityEngine.EventSystems;

public interface IMiddlePointerUpHandler : IEventSystemHandler
{
    void OnMiddlePointerUp(PointerEventData data);
}

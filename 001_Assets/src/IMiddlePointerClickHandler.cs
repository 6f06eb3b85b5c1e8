/*
 * Event-system handler for middle pointer clicks, called with PointerEventData.
 */
using UnityEngine.EventSystems;

public interface IMiddlePointerClickHandler : IEventSystemHandler
{
    void OnMiddlePointerClick(PointerEventData data);
}

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A ScrollRect inside another one that scrolls the other way: a drag along its own axis scrolls
/// it, a drag along the other axis goes up to the enclosing drag handler (the outer ScrollRect).
/// </summary>
public class VHScrollRect : ScrollRect, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private bool mDragParent;

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The first move decides which of the two takes the whole drag.
        bool alongX = Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y);
        mDragParent = alongX != horizontal && transform.parent != null;
        if (mDragParent)
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.beginDragHandler);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (mDragParent)
        {
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.dragHandler);
            return;
        }
        // The content follows the finger: the part of it outside the view is the scroll range.
        RectTransform view = viewport != null ? viewport : GetComponent<RectTransform>();
        if (content == null || view == null)
            return;
        Vector2 range = content.rect.size - view.rect.size;
        if (horizontal && range.x > 0)
            horizontalNormalizedPosition = Mathf.Clamp01(horizontalNormalizedPosition - eventData.delta.x / range.x);
        if (vertical && range.y > 0)
            verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition - eventData.delta.y / range.y);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (mDragParent)
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.endDragHandler);
        mDragParent = false;
    }
}

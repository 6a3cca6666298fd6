/*
 * Makes a HUD element draggable within a fraction of its parent rect. OnBeginDrag raises
 * OnBeginDragEvent and records the gap between the element and the pointer. OnDrag recomputes the
 * bounds in screen units on every call and clamps the new position to them. OnEndDrag raises
 * OnEndDragEvent. Both events are invoked directly, so each needs a subscriber before a drag
 * starts, as CustomHud provides.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomHudSet : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// 最小 x（左下角），最小 y（左下角），最大 x（右上角），最大 y（右上角）
    /// </summary>
    public Vector4 area;

    private Vector2 offset;

    public HudKey key;
    private float minX;
    private float maxX;
    private float minY;
    private float maxY;

    private RectTransform maxRectTransform;
    private RectTransform rectTransform;

    public event Action OnBeginDragEvent;
    public event Action OnEndDragEvent;

    private void Awake()
    {
        maxRectTransform = transform.parent.GetComponent<RectTransform>();
        rectTransform = GetComponent<RectTransform>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        OnBeginDragEvent();
        // Keeping this gap stops the element jumping so that its pivot sits under the pointer.
        offset = (Vector2)transform.position - eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        var maxRect = maxRectTransform.rect;
        // Bounds come from parent size times area plus the child's extent on the pivot side,
        // measured from screen origin. E.g. a parent 1000 wide at scale 1 with area.x 0.1, and a
        // 100-wide child with pivot 0.5, give minX 100 + 50 = 150, keeping the child's left edge
        // on the area edge.
        minX = maxRect.width * maxRectTransform.lossyScale.x * area.x
            + rectTransform.rect.width * rectTransform.lossyScale.x * rectTransform.pivot.x;
        minY = maxRect.height * maxRectTransform.lossyScale.y * area.y
            + rectTransform.rect.height * rectTransform.lossyScale.y * rectTransform.pivot.y;
        maxX = maxRect.width * maxRectTransform.lossyScale.x * area.z
            - rectTransform.rect.width * rectTransform.lossyScale.x * (1 - rectTransform.pivot.x);
        maxY = maxRect.height * maxRectTransform.lossyScale.y * area.w
            - rectTransform.rect.height * rectTransform.lossyScale.y * (1 - rectTransform.pivot.y);

        var pos = eventData.position + offset;
        if (pos.x < minX)
        {
            pos.x = minX;
        }

        if (pos.y < minY)
        {
            pos.y = minY;
        }

        if (pos.x > maxX)
        {
            pos.x = maxX;
        }

        if (pos.y > maxY)
        {
            pos.y = maxY;
        }

        transform.position = pos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        OnEndDragEvent();
    }
}

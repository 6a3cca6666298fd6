using UnityEngine;

/// <summary>
/// 动态Y轴排序
/// Sorts this object's renderer every frame by height, 100 sorting steps per unit, lower drawn
/// later. It uses, in this order: a StaticY target (to draw with what it sticks to), a transform
/// target (a held weapon with its holder), a StaticY on this object, or its own height. yOffset
/// lowers the height used, so 1 draws the object as if 1 unit further down, in front of its
/// target. Turning the component off freezes the current order.
/// </summary>
public class DynamicY : MonoBehaviour
{
    public float yOffset;

    private StaticY target;
    private Transform transformTarget;
    private Renderer render;

    private void Awake()
    {
        render = GetComponent<Renderer>();
        if (render == null)
        {
            render = GetComponentInChildren<Renderer>(true);
        }
    }

    /// <summary>
    /// Sorts with target; null goes back to the transform target or the own height.
    /// </summary>
    public void SetTarget(StaticY target)
    {
        this.target = target;
        if (enabled)
            Apply();
    }

    /// <summary>
    /// Sorts at the height of target; null goes back to the own height.
    /// </summary>
    public void SetTransformTarget(Transform target)
    {
        transformTarget = target;
        if (enabled)
            Apply();
    }

    private void LateUpdate()
    {
        Apply();
    }

    private void Apply()
    {
        if (render == null)
        {
            return;
        }
        render.sortingOrder = StaticY.OrderOf(SortY());
    }

    private float SortY()
    {
        if (target != null)
        {
            return target.SortY - yOffset;
        }
        if (transformTarget != null)
        {
            return transformTarget.position.y - yOffset;
        }
        StaticY own = GetComponent<StaticY>();
        if (own != null)
        {
            return own.SortY - yOffset;
        }
        return transform.position.y - yOffset;
    }
}

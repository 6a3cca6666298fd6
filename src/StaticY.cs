using UnityEngine;

/// <summary>
/// 静态Y轴排序
/// Sorts this object's renderer by its own height: the lower it stands, the later it is drawn,
/// at 100 sorting steps per unit (y = 1.5 gives -150). With isBaseParent the parent's height is
/// used, for an object standing on a base. yOffset lowers the height used, so an offset of 1 draws
/// the object as if it stood 1 unit further down, in front of what is there. DynamicY objects
/// pointed at this one sort with it.
/// </summary>
public class StaticY : MonoBehaviour
{
    public bool isBaseParent;
    public float yOffset;

    private Renderer render;

    /// <summary>
    /// The height this object sorts at.
    /// </summary>
    public float SortY
    {
        get
        {
            Transform basis = isBaseParent && transform.parent != null ? transform.parent : transform;
            return basis.position.y - yOffset;
        }
    }

    public int SortingOrder
    {
        get { return OrderOf(SortY); }
    }

    /// <summary>
    /// Sorting order of a height: -(int)(y * 100).
    /// </summary>
    public static int OrderOf(float y)
    {
        return -(int)(y * 100);
    }

    private void Awake()
    {
        render = GetComponent<Renderer>();
    }

    private void OnEnable()
    {
        Apply();
    }

    private void LateUpdate()
    {
        Apply();
    }

    private void Apply()
    {
        // A DynamicY on the same object takes this object's height and sets the order itself.
        DynamicY dynamic = GetComponent<DynamicY>();
        if (render != null && (dynamic == null || !dynamic.enabled))
        {
            render.sortingOrder = SortingOrder;
        }
    }
}

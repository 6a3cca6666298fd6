using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Y轴排序的渲染队列
/// Draws a creature made of several renderer parts as one: every part in batchQueue gets the
/// sorting order of the creature's height (100 steps per unit, lower drawn later), and the parts
/// are layered by depth in queue order, back to front, zStep apart. Facing is a 180 degree turn
/// about Y, which mirrors depth, so UpdateOffset lays the depths out again for the new facing.
/// </summary>
public class BatchQueueY : MonoBehaviour
{
    /// <summary>
    /// Sorting layers a creature's body can be moved to; Top draws it over the scene.
    /// </summary>
    public enum SpriteRendererSortingLayerName
    {
        Top,
    }

    /// <summary>
    /// Body parts from back to front, e.g. BackArm, OneHand, Body, Mask, TwoHand, FrontArm.
    /// </summary>
    public List<Transform> batchQueue = new List<Transform>();
    public float zStep = 0.01f;
    public float yOffset;

    private void Awake()
    {
        // An empty queue takes the direct children that carry a renderer, in hierarchy order.
        if (batchQueue == null || batchQueue.Count == 0)
        {
            batchQueue = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                if (child.GetComponent<Renderer>() != null)
                {
                    batchQueue.Add(child);
                }
            }
        }
    }

    private void Start()
    {
        UpdateOffset(transform.rotation.eulerAngles.y > 90f);
    }

    private void LateUpdate()
    {
        int order = StaticY.OrderOf(transform.position.y - yOffset);
        foreach (var part in batchQueue)
        {
            if (part == null)
                continue;
            var render = part.GetComponent<Renderer>();
            if (render != null)
            {
                render.sortingOrder = order;
            }
        }
    }

    /// <summary>
    /// Shows or hides the body parts' own renderers. What hangs under a part, such as a held
    /// weapon, is left alone.
    /// </summary>
    public void SetRendererEnable(bool isEnable)
    {
        foreach (var part in batchQueue)
        {
            if (part == null)
                continue;
            var render = part.GetComponent<Renderer>();
            if (render != null)
            {
                render.enabled = isEnable;
            }
        }
    }

    /// <summary>
    /// Moves the parts and everything under them, held weapon included, to the sorting layer
    /// named layerName (see SpriteRendererSortingLayerName).
    /// </summary>
    public void SetRendererLayer(string layerName)
    {
        foreach (var part in batchQueue)
        {
            if (part == null)
                continue;
            foreach (var render in part.GetComponentsInChildren<Renderer>(true))
            {
                render.sortingLayerName = layerName;
            }
        }
    }

    /// <summary>
    /// Lays the parts out in depth: part i sits i * zStep nearer the camera than the first. The
    /// local depth is negated when the creature faces left, since the turn mirrors it.
    /// </summary>
    public void UpdateOffset(bool isFlipX)
    {
        float sign = isFlipX ? 1f : -1f;
        for (int i = 0; i < batchQueue.Count; i++)
        {
            var part = batchQueue[i];
            if (part == null)
                continue;
            var pos = part.localPosition;
            pos.z = sign * i * zStep;
            part.localPosition = pos;
        }
    }
}

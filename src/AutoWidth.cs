/*
 * Each frame, also in edit mode, sets this rect's width to the target's width plus
 * horizontalPadding.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoWidth : MonoBehaviour
{
    public RectTransform target;
    public float horizontalPadding = 50;
    public float minWidth;
    private RectTransform self;

    private void Awake()
    {
        self = GetComponent<RectTransform>();
    }

    private void Update()
    {
        var size = self.sizeDelta;
        size.x = target.sizeDelta.x + horizontalPadding;
        // A minWidth of zero turns the lower limit off.
        if (minWidth != 0 && size.x < minWidth)
        {
            size.x = minWidth;
        }
        self.sizeDelta = size;
    }
}

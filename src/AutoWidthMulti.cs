/*
 * Each frame sizes this rect's width as if every target were as wide as the widest one, adds
 * padding, and keeps the result at or above minSize.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoWidthMulti : MonoBehaviour
{
    public RectTransform[] targets;
    public float horizontalPadding = 50;
    public float minSize;
    private RectTransform self;

    private void Awake()
    {
        self = GetComponent<RectTransform>();
    }

    private void Update()
    {
        float max = float.MinValue;
        foreach(var rectTrans in targets)
        {
            if (rectTrans.sizeDelta.x > max)
            {
                max = rectTrans.sizeDelta.x;
            }
        }
        var size = self.sizeDelta;
        // Three targets whose widest is 80, with padding 50, give a width of 290.
        size.x = max * targets.Length + horizontalPadding;

        if (size.x < minSize)
        {
            size.x = minSize;
        }

        self.sizeDelta = size;
    }
}

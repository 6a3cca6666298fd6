/*
 * Each frame, also in edit mode, sets this rect's height to the target's height plus
 * verticalPadding and leaves its width unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoHeight : MonoBehaviour
{
    public RectTransform target;
    public float verticalPadding = 50;
    private RectTransform self;

    private void Awake()
    {
        self = GetComponent<RectTransform>();
    }

    private void Update()
    {
        var size = self.sizeDelta;
        size.y = target.sizeDelta.y + verticalPadding;
        self.sizeDelta = size;
    }
}

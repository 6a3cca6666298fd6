/*
 * Each late frame, also in edit mode, sizes this rect to the largest box of the given
 * width-to-height ratio that fits inside its parent.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AspectRatio : MonoBehaviour
{
    public float ratio = 1;

    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    private void LateUpdate()
    {
        if (rectTransform.parent != null)
        {
            var rect = rectTransform.parent.GetComponent<RectTransform>();
            float x = rect.rect.size.x;
            float y = rect.rect.size.y;
            // A parent wider than the ratio is limited by its height: 400x100 with ratio 2 gives
            // 200x100.
            if (x / y > ratio)
            {
                rectTransform.sizeDelta = new Vector2(y * ratio, y);
            } 
            else
            {
                rectTransform.sizeDelta = new Vector2(x, x / ratio);
            }
        }
    }

}

/*
 * Counters a mirrored parent for a Text. One frame after enable, if world x scale is negative, it
 * negates its local x scale, swaps left and right alignment, mirrors the pivot and restores the
 * local position.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FlipXText : MonoBehaviour
{
    private void OnEnable()
    {
        if (gameObject.activeSelf)
            StartCoroutine(UpdateView());
    }

    IEnumerator UpdateView()
    {
        yield return null;
        if (transform.lossyScale.x < 0)
        {
            Text text = GetComponent<Text>();
            if (text == null)
                yield break;
            int remainder = (int) text.alignment % 3;
            // Subtracting 2r - 2 swaps horizontal alignment: UpperLeft (0) becomes UpperRight (2),
            // MiddleRight (5) becomes MiddleLeft (3), and centre stays.
            text.alignment -=  remainder - (2 - remainder) ;
            var pre = transform.localPosition;
            var pivot = text.rectTransform.pivot;
            pivot.x = 1 - pivot.x;
            text.rectTransform.pivot = pivot;
            transform.localPosition = pre;
            var scale = transform.localScale;
            scale.x = -scale.x;
            transform.localScale = scale;
           
        }
    }
}

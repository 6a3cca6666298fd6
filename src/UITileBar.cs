/*
 * Sets the bar's width to ratio times its parent's width, e.g. 0.25 of 400 gives 100. This is done
 * one frame later through GlobalFunction's coroutine, skipping the update if this or bar was
 * destroyed meanwhile.
 */
using UnityEngine;

public class UITileBar : MonoBehaviour
{
    public RectTransform barParent;
    public RectTransform bar;

    public void SetValue(float ratio)
    {
        GlobalFunction.StartCoroutine(UpdateViewCoroutine(ratio), true);
    }

    protected virtual void UpdateView(float ratio)
    {
        Vector2 sizeDelta = bar.sizeDelta;
        sizeDelta.x = barParent.rect.size.x * ratio;
        bar.sizeDelta = sizeDelta;
    }

    private System.Collections.IEnumerator UpdateViewCoroutine(float ratio)
    {
        yield return null;
        if (this == null || bar == null)
            yield break;
        UpdateView(ratio);
    }
}

/*
 * One frame after enable, cancels a negative world x scale by negating its own local x scale.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FlipXUI : MonoBehaviour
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
            var scale = transform.localScale;
            scale.x = -scale.x;
            transform.localScale = scale;
        }
    }
}

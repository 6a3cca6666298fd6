/*
 * Sets the sibling Image's alpha hit-test threshold once, in Awake, from the slider value.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetImageAlphaHit : MonoBehaviour
{
    [Range(0, 1)] public   float alphaThreshold = 0.1f;
    
    void Awake()
    {
        GetComponent<Image>().alphaHitTestMinimumThreshold = alphaThreshold;
    }
}

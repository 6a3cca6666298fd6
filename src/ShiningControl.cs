/*
 * Repeatedly drives the "_glimmer" float of a material from fromValue toward toValue. It waits
 * waitingTime seconds, ramps over shiningTime, then resets both timers and starts waiting again.
 * The material is taken from a Renderer, or else from a UI Image, the first time the component is
 * enabled. The value is reset to fromValue on every enable and disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShiningControl : MonoBehaviour
{
    public float shiningTime;
    public float fromValue;
    public float toValue;
    public float waitingTime;

    private Material mat;

    private float sTimer;
    private float wTimer;

    private void OnEnable()
    {
        sTimer = 0;
        wTimer = 0;

        // Looked up only once and then reused on later enables.
        if(mat == null) {
            Renderer render = GetComponent<Renderer>();
            if(render != null) {
                mat = render.material;
            }
        }

        if (mat == null) {
            Image image = GetComponent<Image>();
            if (image != null) {
                mat = image.material;
            }
        }

        mat.SetFloat("_glimmer", fromValue);
    }

    void Update()
    {
        wTimer += Time.deltaTime;
        if(wTimer > waitingTime) {
            sTimer += Time.deltaTime;
            if (sTimer < shiningTime) {
                // For example, from 0 to 1 over 2 seconds, half a second into the ramp gives 0.25.
                float value = Mathf.Lerp(fromValue, toValue, sTimer / shiningTime);
                mat.SetFloat("_glimmer", value);
            }
            else {
                // toValue itself is never written, so the last value from the ramp stays until the
                // next cycle begins.
                sTimer = 0;
                wTimer = 0;
            }
        }
    }

    private void OnDisable()
    {
        mat.SetFloat("_glimmer", fromValue);
    }
}

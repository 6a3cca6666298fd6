/*
 * Each time the object is enabled, sets one float property on its renderer's material to
 * startValue. It then interpolates that property toward endValue between startTime and endTime
 * seconds.
 */
using UnityEngine;

public class ControlSlider : MonoBehaviour
{
    public string key;
    public float startValue = 1;
    public float endValue;
    public float startTime = 0;
    public float endTime = 1;
    private Renderer render;
    private float timer;

    private void Awake()
    {
        render = GetComponent<Renderer>();
    }

    private void OnEnable()
    {
        timer = 0;
        render.material.SetFloat(key,startValue);
    }

    private void Update()
    {
        timer += Time.deltaTime;
        if(timer > startTime && timer < endTime)
        {
            // Normalized progress through the window; with startTime 0.5, endTime 1.5 and timer 1,
            // this is 0.5, giving the midpoint value. Outside the window nothing is written, so
            // the last value written inside it is kept.
            float time = (timer - startTime) / (endTime - startTime);
            float value = Mathf.Lerp(startValue, endValue, time);
            render.material.SetFloat(key, value);
        }
    }
}

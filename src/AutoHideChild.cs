/*
 * Turns every object in hideChilds back on each time this component is enabled, then turns them
 * all off once duration seconds pass. This component itself stays active.
 */
using UnityEngine;

public class AutoHideChild : MonoBehaviour
{
    public float duration;
    public bool isUnscaleTime = false;
    public GameObject[] hideChilds;

    private float timer;


    private void OnEnable()
    {
        timer = 0;
        foreach (GameObject obj in hideChilds) {
            obj.SetActive(true);
        }

    }

    // Update is called once per frame
    void Update()
    {
        timer += isUnscaleTime ? Time.unscaledDeltaTime : Time.deltaTime;
        // The timer is not reset here, so once past duration the children are switched off again
        // every frame until the next enable.
        if (timer > duration)
        {
            foreach (GameObject obj in hideChilds)
            {
                obj.SetActive(false);
            }
        }
    }
}

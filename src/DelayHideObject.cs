/*
 * Deactivates its GameObject once more than duration seconds of scaled time pass after each
 * enable.
 */
using UnityEngine;

public class DelayHideObject : MonoBehaviour
{
    public float duration = 2; //自毁的时间
    float timer;

    private void OnEnable()
    {
        // Restarting on enable lets a re-enabled object count down again.
        timer = 0;
    }

    void Update()
    {
        timer += Time.deltaTime;
        if(timer>duration)
            gameObject.SetActive(false);
    }
}

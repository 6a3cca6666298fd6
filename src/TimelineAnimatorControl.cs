/*
 * Fires the named trigger on animator once, when this component starts.
 */
using UnityEngine;

public class TimelineAnimatorControl : MonoBehaviour
{
    public Animator animator;
    public string trigger;

    private void Start()
    {
        animator.SetTrigger(trigger);
    }
}

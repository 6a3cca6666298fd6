/*
 * When a non-trigger collider enters and isTouchBreak is set, it breaks a BreakableObject on the
 * same GameObject. When such a collider leaves, it fires an isTouched animator trigger if that
 * parameter exists.
 */
using UnityEngine;

public class TouchObject : MonoBehaviour
{
    public bool isTouchBreak = true;

    public virtual void OnTriggerEnter2D(Collider2D targetCollider)
    {
        if (targetCollider.isTrigger)
            return;

        BreakableObject breakable = GetComponent<BreakableObject>();
        // Breaks with zero force.
        if (isTouchBreak && breakable)
            breakable.Breaking(Vector2.zero);
    }

    public void OnTriggerExit2D(Collider2D targetCollider)
    {
        if (targetCollider.isTrigger)
            return;

        var animator = GetComponent<Animator>();

        // Checking the parameter list first means SetTrigger is only called on animators that have
        // isTouched.
        if (animator != null
         && HasParameter(animator, "isTouched"))
        {
            animator.SetTrigger("isTouched");
        }
    }

    private bool HasParameter(Animator animator, string paramName)
    {
        for (int i = 0; i < animator.parameters.Length; i++)
        {
            if (animator.parameters[i].name == paramName)
            {
                return true;
            }
        }
        return false;
    }
}

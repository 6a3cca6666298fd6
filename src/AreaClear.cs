/*
 * When enabled, sits four units above the main camera's view centre and restarts the area_clear
 * animation from frame zero.
 */
using UnityEngine;

public class AreaClear : MonoBehaviour
{
    public Animator animator;

    private void OnEnable()
    {
        if (Camera.main == null)
            return;
        var pos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0));
        pos.z = 0;
        transform.position = pos + new Vector3(0, 4, 0);

        animator.Play("area_clear", -1, 0);
    }
}

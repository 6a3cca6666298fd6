/*
 * Moves this object toward a target's position plus an offset after other updates. With maxSpeed 0
 * it snaps each frame. Otherwise it closes a fraction of the gap each frame.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    Transform target;
    Vector3 offset;
    float maxSpeed;

    public void SetTarget(Transform target,Vector3? offset=null)
    {
        this.target = target;
        // A null offset resets to zero rather than keeping the previous one.
        if (offset != null) this.offset = (Vector3)offset;
        else this.offset = Vector3.zero;
        // Runs an update at once, so with maxSpeed 0 the object snaps on assignment.
        LateUpdate();
    }

    public void SetMaxSpeed(float speed)
    {
        maxSpeed = speed;
    }

    void LateUpdate()
    {
        if (target == null) return;
        if (maxSpeed == 0)
        {
            transform.position = target.position + offset;
        }
        else
        {
            var offsetPos = target.position + offset - transform.position;
            if (offsetPos.magnitude > maxSpeed * Time.deltaTime)
            {
                // Moves a fraction of the remaining gap: maxSpeed 5 and deltaTime 0.02 move 10%
                // per frame, until the gap is at most 0.1.
                transform.position += offsetPos * maxSpeed * Time.deltaTime;
            }
            else
            {
                transform.position = target.position + offset;
            }
        }
    }
}

/*
 * Moves this object along an elliptical orbit around a target. The orbit is centred on the target
 * plus offset, with radii axialLength.x and axialLength.y. Each physics step aims at the orbit
 * point for the current angle, moves toward it at a capped speed, and then advances the angle.
 */
using UnityEngine;

public class FollowRotate : MonoBehaviour
{
    public Transform target;
    public float angle = 0;
    /// <summary>
    /// 跟随速度
    /// </summary>
    public float followRate = 25;
    public Vector2 offset = Vector2.zero;
    public Vector2 axialLength = Vector2.one;
    /// <summary>
    /// 围绕目标的圆周运动速度
    /// </summary>
    public float rotateRate = 2f;

    private void FixedUpdate()
    {
        if (target == null) return;
        // Mathf.Cos and Mathf.Sin take radians, so angle is in radians.
        var targetPos = (Vector2)target.position + offset + new Vector2(Mathf.Cos(angle) * axialLength.x, Mathf.Sin(angle) * axialLength.y);
        var distance = targetPos - (Vector2)transform.position;
        var magnitude = distance.magnitude;
        // The step is capped at followRate × deltaTime (the fixed step inside FixedUpdate). With
        // rate 25 and step 0.02 the cap is 0.5; any shorter gap is closed exactly.
        if (magnitude > followRate * Time.deltaTime)
        {
            transform.Translate(distance / magnitude * followRate * Time.deltaTime, Space.World);
        }
        else
        {
            transform.Translate(distance, Space.World);
        }

        // The angle grows by rotateRate radians per second without wrapping.
        angle += rotateRate * Time.deltaTime;
    }

    public void SetTarget(Transform target,Vector2? offset=null,Vector2? axialLength=null)
    {
        this.target = target;
        // A null argument keeps the current offset or axial length.
        this.offset = offset ?? this.offset;
        this.axialLength = axialLength ?? this.axialLength;
        // Integer Random.Range returns 0 to 359, used as a radian start angle.
        angle = Random.Range(0, 360);
    }

    /// <summary>
    /// Draws the orbit in blue, using chords between successive integer angles, and draws the
    /// current orbit point as a red sphere.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (target == null) return;
        Gizmos.color = Color.blue;
        for (int i = 0; i < 360; i++)
        {
            var pos1 = (Vector2)target.position + offset + new Vector2(Mathf.Cos(i) * axialLength.x, Mathf.Sin(i) * axialLength.y);
            var pos2 = (Vector2)target.position + offset + new Vector2(Mathf.Cos(i + 1) * axialLength.x, Mathf.Sin(i + 1) * axialLength.y);
            Gizmos.DrawLine(pos1, pos2);
        }
        Gizmos.color = Color.red;
        var pos = (Vector2)target.position + offset + new Vector2(Mathf.Cos(angle) * axialLength.x, Mathf.Sin(angle) * axialLength.y);
        Gizmos.DrawSphere(pos, 0.1f);
    }
}

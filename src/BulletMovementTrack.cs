/*
 * Homing movement: the bullet flies straight and, while its living target lies within
 * maxTrackAngle of its heading, turns toward the target's centre. It searches for a new target
 * only when it holds none or the held one is dead. Candidates are creatures on the Player or Enemy
 * layer, of another faction, within 15 units and with clear line of sight.
 */
using UnityEngine;

/// <summary>
/// 追踪
/// </summary>
public class BulletMovementTrack : MonoBehaviour
{
    public float maxTrackAngle = 90f;
    public float trackRate = 1f/3f;
    public bool isAutoDestroy = true;
    //追踪
    private Bullet bullet;
    private CreatureObject trackTarget;
    private void OnEnable()
    {
        bullet = GetComponent<Bullet>();
        if (bullet == null)
            return;
        bullet.SetupMovement(Track, 100);
        trackTarget = null;
    }

    private void OnDisable()
    {
        if(isAutoDestroy)
            Destroy(this);
        if (bullet == null)
            return;
        bullet.SetupMovement(null);
    }

    public void Track(Bullet bullet)
    {
        // Turning scales with speed: speed 9 with trackRate 1/3 turns at 3 × the angle error per
        // second.
        var trackSpeed = bullet.speed * trackRate;

        transform.Translate(Vector3.right * bullet.speed * Time.deltaTime);
        if (trackTarget == null || !trackTarget.isAlive)
        {
            //寻找15f范围内最近的creature
            Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, 15f, (1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Enemy")));
            float min = float.MaxValue;
            foreach (var col in cols)
            {
                var obj = col.GetComponentInParent<CreatureObject>();
                if (obj != null && obj.Faction != bullet.Faction && obj.isAlive)
                {
                    if (Physics2D.Linecast(transform.position, obj.transform.position, 1 << LayerMask.NameToLayer("Terrain") | 1 << LayerMask.NameToLayer("Default")))
                    {
                        continue;
                    }
                    // Distance is measured from a point 3 units ahead, which favours targets in
                    // front.
                    float dis = Vector2.SqrMagnitude(col.transform.position - (transform.position + transform.right * 3));
                    if (dis < min)
                    {
                        Vector3 dir0 = obj.Center.position - transform.position;

                        Vector3 eularAngle0 = new Vector3(0, 0, Quaternion.FromToRotation(transform.right, dir0).eulerAngles.z);
                        // eulerAngles gives 0..360; values above 180 are shifted into -180..180 so
                        // the sign shows the turn side, e.g. 350 becomes -10.
                        if (eularAngle0.z > 180)
                            eularAngle0.z -= 360;
                        if (Mathf.Abs(eularAngle0.z) > maxTrackAngle)
                            continue;

                        min = dis;
                        trackTarget = obj;
                    }
                }
            }
        }
        if (trackTarget == null || !trackTarget.isAlive)
        {
            return;
        }
        Vector3 dirNew = trackTarget.Center.position - transform.position;

        Vector3 eularAngleNew = new Vector3(0, 0, Quaternion.FromToRotation(transform.right, dirNew).eulerAngles.z);
        if (eularAngleNew.z > 180)
            eularAngleNew.z -= 360;
        // A target outside the cone is kept but not steered to until it is back in front.
        if (Mathf.Abs(eularAngleNew.z) > maxTrackAngle)
            return;
        transform.Rotate(eularAngleNew * Time.deltaTime * trackSpeed);
    }
}

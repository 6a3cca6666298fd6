/*
 * Runs a shooting creature that turns toward its target within a clamped angle and fires a bullet
 * emitter on the Spine "shoot" event. On the server, Aim computes the facing angle and moves the
 * aimPivot bone target. It then sends the distance and angle to clients, which set the laser line
 * length and the emitter's rotation. AimStart and AimStop toggle the emitter's BoneFollower and
 * the aim line, while AimEnd and the death effect reset the pivot to point straight ahead.
 */
using System.Collections;
using DG.Tweening;
using Mirror;
using UnityEngine;

public class PapayaObject : CreatureObject
{
    public BulletEmitter emitter;

    public float maxAngle = 80;

    public LaserLine line;

    protected Transform aimPivot;

    protected override void Awake()
    {
        base.Awake();
        // The pivot is looked up by path under the SkeletonUtility root, and Aim and AimEnd move
        // its local position.
        this.aimPivot = this.transform.Find("SkeletonUtility-Root/root/AimPivot");
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        this.emitter.Init(this.ID, this.Faction);
    }

    protected override void OnSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "shoot")
        {
            // Fires along the emitter's local +X axis, which RpcAim has rotated toward the clamped
            // aim angle.
            this.emitter.Emit((Vector2)(this.emitter.transform.rotation * Vector3.right));
            this.RpcEmitParticle(this.emitter.transform.position);
        }
    }

    [ClientRpc]
    private void RpcEmitParticle(Vector3 pos)
    {
        this.emitter.EmitParticle(pos);
    }

    protected override IEnumerator ShowDeadFX(bool isKilled)
    {
        this.AimEnd();
        this.RpcActiveAimLine(false);
        yield return this.StartCoroutine(base.ShowDeadFX(isKilled));
    }

    public void AimStart()
    {
        this.emitter.GetComponent<Spine.Unity.BoneFollower>().enabled = true;
        this.RpcActiveAimLine(true);
    }

    public void AimStop()
    {
        this.emitter.GetComponent<Spine.Unity.BoneFollower>().enabled = false;
        this.RpcActiveAimLine(false);
    }

    public void AimEnd()
    {
        // Places the pivot 20 units along local +X, which is the unrotated aim direction.
        this.aimPivot.localPosition = Vector3.right * 20;
    }

    public void Aim()
    {
        if (this.target == null)
        {
            return;
        }

        // Distance is measured from the emitter, while the facing direction is measured from
        // Center.
        var distance = (this.target.transform.position - this.emitter.transform.position).magnitude;

        this.NetworkfaceDirection = (this.target.position - this.Center.position).normalized;
        FlipX(this.faceDirection);

        bool isFacing = false;
        float angle = 0;

        if (Vector2.SqrMagnitude(this.faceDirection) > 0.01f)
        {
            isFacing = true;
            angle = Mathf.Atan2(this.faceDirection.y, this.faceDirection.x) * Mathf.Rad2Deg;
            // When the sprite is flipped, the angle is mirrored into the flipped local space. For
            // example, 150 degrees with isFlipX set becomes 30.
            angle = this.isFlipX ? 180 - angle : angle;
            // Wraps the angle into -180..180. For example, a raw -170 mirrored gives 350, which
            // becomes -10.
            if (angle > 180)
            {
                angle -= 360;
            }

            if (angle < -180)
            {
                angle += 360;
            }
        }

        // The clamp to plus or minus maxAngle (80 by default) means an angle of 30 puts the pivot
        // 20 units out at 30 degrees, while 100 is held at 80.
        this.aimPivot.localPosition = Quaternion.AngleAxis((Mathf.Clamp(angle, -maxAngle, maxAngle)), Vector3.forward) * Vector3.right * 20;
        this.RpcAim(distance, isFacing, angle);
    }

    [ClientRpc]
    private void RpcActiveAimLine(bool isActive)
    {
        this.emitter.gameObject.SetActive(isActive);
        this.line.gameObject.SetActive(isActive);
    }

    [ClientRpc]
    private void RpcAim(float distance, bool isFacing, float a)
    {
        this.line.SetMaxDistance(distance);
        this.emitter.transform.localRotation = Quaternion.AngleAxis(Mathf.Clamp(a,  -maxAngle, maxAngle),
                Vector3.forward);
    }
}

/*
 * A player-faction creature that removes itself once duration seconds have passed since Awake,
 * keeps an aim pivot turned toward its target and shoots when its attack animation fires an
 * "attack" Spine event. Attack() only plays that animation on track 1, and the event then starts
 * AttackCoroutine. Every sectorCount-th attack fires the sector emitter once; other attacks fire
 * shootCount shots 0.1 seconds apart. Particle effects for each shot are sent to clients through
 * ClientRpc calls. On death a "gone" animation plays before AfterDead.
 */
using System.Collections;
using Mirror;
using UnityEngine;

public class BBShooter : CreatureObject
{
    public float duration;
    public BulletEmitter emitter;
    public BulletEmitter sectorEmitter;
    public int shootCount = 1;
    public int sectorCount = 999999;

    private float bornTime;
    /// <summary>
    /// Counts attacks since the last sector shot. With sectorCount 3, attacks 1 and 2 fire normal
    /// shots, attack 3 fires the sector emitter and resets the count to 0.
    /// </summary>
    private int attackCounter;
    protected Transform aimPivot;

    protected override void Awake()
    {
        base.Awake();
        aimPivot = transform.Find("SkeletonUtility-Root/root/AimPivot");
        Faction = Faction.Player;
        bornTime = Time.time;
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        emitter.Init(ID, Faction);
        sectorEmitter.Init(ID, Faction);
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();
        // The isAlive check keeps TryDead from being called again on every later frame after the
        // lifetime runs out.
        if (isAlive && bornTime + duration < Time.time)
        {
            TryDead(false);
        }
        if (target != null)
        {
            Aim(target.transform.position, false);
            FlipX(faceDirection);
        }
        else
        {
            // A zero direction fails the 0.01 check in Aim, so the pivot keeps its last rotation
            // while there is no target.
            NetworkfaceDirection = Vector2.zero;
        }
    }

    protected override void OnSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "attack")
        {
            StartCoroutine(AttackCoroutine());
        }
    }

    public override void Attack()
    {
        base.Attack();
        spine.state.SetAnimation(1, "attack", false);
    }

    private IEnumerator AttackCoroutine()
    {
        if (target == null)
        {
            yield break;
        }
        // The direction is taken once per attack, so every shot in a burst uses it even if the
        // target moves during the 0.1 second waits.
        Vector2 dir = target.GetComponentInParent<IPetAttackable>().Center.position - emitter.transform.position;
        attackCounter++;
        if (attackCounter >= sectorCount)
        {
            attackCounter = 0;
            sectorEmitter.Emit(dir);
            RpcEmitParticle1(sectorEmitter.transform.position);
        }
        else
        {
            for (var i = 0; i < shootCount; i++)
            {
                emitter.Emit(dir);
                RpcEmitParticle2(emitter.transform.position);
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    [ClientRpc]
    void RpcEmitParticle1(Vector3 pos)
    {
        sectorEmitter.EmitParticle(pos);
    }

    [ClientRpc]
    void RpcEmitParticle2(Vector3 pos)
    {
        emitter.EmitParticle(pos);
    }

    protected override IEnumerator ShowDeadFX(bool isKilled)
    {
        var anim = spine.state.Data.SkeletonData.FindAnimation("gone");
        if (anim != null)
        {
            ClientManager.Instance.ClearTracks(spine);
            spine.state.SetAnimation(0, anim, false);
            spine.state.SetEmptyAnimation(1, 0);
            aimPivot.localRotation = Quaternion.identity;
        }
        // If no "gone" animation exists, this waits for whatever is already playing on track 0.
        var current = spine.state.GetCurrent(0);
        yield return new WaitForSeconds(current.Animation.Duration + 0.1f);
        AfterDead(isKilled);
    }

    public override void Aim(Vector2 direction, bool isDir)
    {
        base.Aim(direction, isDir);
        if (!isDir)
        {
            NetworkfaceDirection = (direction - (Vector2)aimPivot.position).normalized;
        }
        if (Vector2.SqrMagnitude(faceDirection) > 0.01f)
        {
            var angle = Mathf.Atan2(faceDirection.y, faceDirection.x) * Mathf.Rad2Deg;
            // When flipped, the angle is mirrored into the skeleton's local space. Direction (-1,
            // 1) gives 135, which becomes 45; direction (-1, -1) gives -135, which becomes 315 and
            // is wrapped to -45 below.
            angle = isFlipX ? (180f - angle) : angle;
            if (angle > 180f)
            {
                angle -= 360;
            }
            if (angle < -180f)
            {
                angle += 360;
            }
            // The pivot turns at most 50 degrees up or down from its rest pose.
            aimPivot.localRotation = Quaternion.AngleAxis(Mathf.Clamp(angle, -50f, 50f), Vector3.forward);
        }
    }
}

/*
 * A many-headed boss whose attacks each run as a coroutine: wait the given delay, play a ready
 * animation on that head's Spine track, act when a named animation event fires, then invoke the
 * callback. Track 1 holds the main head, track 4 the ice head and track 5 the fire head, while
 * track 0 carries the level-switch shout. Init scales emitter speeds and bullet counts by the
 * hard-mode degree. The laser setup and the particle effects go to clients through ClientRpc
 * calls, while bullets and fire drops are emitted directly on the calling side. targetPos, moved
 * during the laser sweep, sets aimPivot's rotation each logic tick.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using Spine;
using UnityEngine;
using DG.Tweening;
using NorbeVex;
using Event = Spine.Event;

public class BossHydraViper : BossObject
{
    public ChargeLaserDamage mainLaser;
    public BulletSetSectorAndLine mainSector;
    public BulletEmitter iceTrack;
    public BulletSetLine iceLine;
    public HydraViperDropFire fireDropPrefab;
    public BulletSetSector fireSector;

    public Transform aimPivot;

    public int Level = 1;

    /// <summary>
    /// A point one unit from the boss whose direction drives aimPivot; it rests at Vector3.right of
    /// the boss outside the laser sweep.
    /// </summary>
    private Vector3 targetPos;

    /// <summary>
    /// Left empty so this boss never flips its facing.
    /// </summary>
    public override void FlipX(Vector2 direction)
    {
    }

    public override void Init(int? id = null)
    {
        base.Init(id);

        var degree = GameManager.GetManager<LogicManager>().HardModeDegree;

        mainLaser.Init(this.ID, this.Faction);
        mainSector.Init(this.ID, this.Faction);
        mainSector.speed = 6 + degree / 5;
        mainSector.bulletLineCount = 3 + degree / 5;
        mainSector.bulletSectorCount = 10 + degree / 3;

        iceTrack.Init(this.ID, this.Faction);
        iceTrack.speed = 4 + degree / 3;

        iceLine.Init(this.ID, this.Faction);
        iceLine.speed = 6 + degree / 2;
        // Float division then truncation: degree 5 gives 2 + (int)1.67 = 3 bullets.
        iceLine.bulletCount = 2 + (int) (degree / (float) 3);

        fireSector.Init(this.ID, this.Faction);
        fireSector.speed = 6 + degree / 5;
        // Degree 5 gives 4 + (int)(5 / 2.5) = 6 bullets per fire sector.
        fireSector.bulletCount = 4 + (int) (degree / (float) 2.5);

        this.Level = 1;

        // On death the laser is ended on the server and on clients.
        OnDead += () => { StopAttack(); };

        this.AddBuff(new BuffImmunePoison());

        targetPos = transform.position + Vector3.right;
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();

        // aimPivot takes the inverse of the rotation that carries Vector3.right onto the direction
        // from the boss to targetPos.
        aimPivot.rotation = Quaternion.Inverse(Quaternion.FromToRotation(Vector3.right,
            targetPos - transform.position));
    }

    public void SwitchLevel(System.Action callback)
    {
        StartCoroutine(SwitchLevelCoroutine(callback));
    }

    private IEnumerator SwitchLevelCoroutine(System.Action callback)
    {
        // Level becomes 2 at once, before the three-second shout finishes.
        this.Level = 2;

        this.PlayAnimation(0, "all_in_shout", true);
        yield return new WaitForSeconds(3);

        this.Idle();
        callback?.Invoke();
    }

    public void StopAttack()
    {
        mainLaser.End();
        RpcStopAttack();
    }

    [ClientRpc]
    private void RpcStopAttack()
    {
        // A host has already ended the laser in StopAttack, so it returns here to avoid a second
        // End.
        if (NetworkServer.active)
        {
            return;
        }

        mainLaser.End();
    }

    public void MainAttackLaser(System.Action callback, float delay = 0)
    {
        StartCoroutine(MainAttackLaserCoroutine(callback, delay));
    }

    private IEnumerator MainAttackLaserCoroutine(System.Action callback, float delay)
    {
        yield return new WaitForSeconds(delay);
        
        this.PlayAnimation(1, "main_head_attack_ready", true);
        yield return new WaitForSeconds(3);

        float duration = 3;

        var t = this.PlayAnimation(1, "main_head_laser_attack", true, false, true);
        var beginAttack = false;

        // The sweep only begins on the "main_head_attack" event; the loop below waits frame by
        // frame until this handler sets beginAttack.
        t.Event += (entry, e) =>
        {
            if (e.Data.Name == "main_head_attack")
            {
                // Picks the sweep direction with even odds.
                var isRight = Random.Range(0f, 1f) < 0.5f;

                RpcLaser(isRight, duration);

                beginAttack = true;
            }
        };

        while (!beginAttack)
        {
            yield return 0;
        }

        float timer = 0;

        // For the sweep's duration targetPos follows the laser's rotation, so aimPivot tracks the
        // beam.
        while (timer < duration)
        {
            timer += Time.deltaTime;
            targetPos = transform.position +
                        Quaternion.Inverse(mainLaser.transform.rotation) * Vector3.right;

            yield return 0;
        }

        targetPos = transform.position + Vector3.right;

        // Clears the main head track with a 0.2 second mix.
        spine.state.SetEmptyAnimation(1, 0.2f);
        
        callback?.Invoke();
    }

    [ClientRpc]
    private void RpcLaser(bool isRight, float duration)
    {
        // When isRight is true the beam starts at z = -170 and turns to -10, otherwise from -10 to
        // -170: a 160 degree sweep eased over the duration.
        mainLaser.transform.rotation = Quaternion.Euler(0, 0, (isRight ? 1 : -1) * -80 - 90);
        mainLaser.transform.DORotateQuaternion(Quaternion.Euler(0, 0, (isRight ? 1 : -1) * 80 - 90), duration)
            .SetEase(Ease.InOutQuart);

        mainLaser.Charge(this, duration, 100);
    }

    public void MainAttackSector(System.Action callback, float delay = 0)
    {
        StartCoroutine(MainAttackSectorCoroutine(callback, delay));
    }

    private IEnumerator MainAttackSectorCoroutine(System.Action callback, float delay)
    {
        yield return new WaitForSeconds(delay);
        
        this.PlayAnimation(1, "main_head_attack_ready", true);
        yield return new WaitForSeconds(1);

        // The sector is emitted straight down when the attack event fires.
        var t = this.PlayAnimation(1, "main_head_attack", false, true, true);
        t.Event += (entry, e) =>
        {
            if (e.Data.Name == "main_head_attack")
            {
                mainSector.Emit(Vector2.down);
                
                RpcEmitParticle1(mainSector.transform.position);
            }
        };


        // The callback waits for the attack animation's full length, whether or not the event
        // fired.
        yield return new WaitForSeconds(t.Animation.Duration);
        
        callback?.Invoke();
    }

    [ClientRpc]
    private void RpcEmitParticle1(Vector3 pos)
    {
        mainSector.EmitParticle(pos);
    }

    public void IceAttackTrack(System.Action callback, float delay = 0)
    {
        StartCoroutine(IceAttackTrackCoroutine(callback, delay));
    }

    private IEnumerator IceAttackTrackCoroutine(System.Action callback, float delay)
    {
        yield return new WaitForSeconds(delay);
        
        this.PlayAnimation(4, "ice_head_attack_ready", true);
        yield return new WaitForSeconds(2);

        var t = this.PlayAnimation(4, "ice_head_attack", false, true, true);
        t.Event += (entry, e) =>
        {
            if (e.Data.Name == "ice_head_attack")
            {
                // The integer Random.Range overload yields -60 to 59, so each shot leaves up to
                // about 60 degrees to either side of straight down.
                iceTrack.Emit(Quaternion.Euler(0, 0, Random.Range(-60, 60)) * Vector3.down);
                
                RpcEmitParticle2(iceTrack.transform.position);
            }
        };

        yield return new WaitForSeconds(t.Animation.Duration);
        
        callback?.Invoke();
    }

    [ClientRpc]
    private void RpcEmitParticle2(Vector3 pos)
    {
        iceTrack.EmitParticle(pos);
    }

    public void IceAttackLine(System.Action callback, float delay = 0)
    {
        StartCoroutine(IceAttackLineCoroutine(callback, delay));
    }

    private IEnumerator IceAttackLineCoroutine(System.Action callback, float delay)
    {
        yield return new WaitForSeconds(delay);
        
        this.PlayAnimation(4, "ice_head_attack_ready", true);
        yield return new WaitForSeconds(1);

        var t = this.PlayAnimation(4, "ice_head_attack", false, true, true);
        t.Event += (entry, e) =>
        {
            if (e.Data.Name == "ice_head_attack")
            {
                // With no target at event time nothing is emitted, but the callback still runs
                // after the animation.
                var targetRoot = target;

                if (targetRoot == null)
                {
                    return;
                }

                var dir = (targetRoot.transform.position - iceLine.transform.position).normalized;
                iceLine.Emit(dir);
                
                RpcEmitParticle3(iceLine.transform.position);
            }
        };

        yield return new WaitForSeconds(t.Animation.Duration);
        
        callback?.Invoke();
    }

    [ClientRpc]
    private void RpcEmitParticle3(Vector3 pos)
    {
        iceLine.EmitParticle(pos);
    }

    public void FireAttackDrop(System.Action callback, float delay = 0)
    {
        StartCoroutine(FireAttackDropCoroutine(callback, delay));
    }

    private IEnumerator FireAttackDropCoroutine(System.Action callback, float delay)
    {
        yield return new WaitForSeconds(delay);
        
        this.PlayAnimation(5, "fire_head_attack_ready", true);
        yield return new WaitForSeconds(1);

        var t = this.PlayAnimation(5, "fire_head_attack", false, true, true);
        t.Event += (entry, e) =>
        {
            if (e.Data.Name == "fire_head_attack")
            {
                var targetRoot = target;

                if (targetRoot == null)
                {
                    return;
                }

                var go = PoolManager.SharedInstance.GetTempEntity(fireDropPrefab.gameObject, 1);
                // The integer Random.Range(0, 2) gives 0 or 1, so the drop lands on the target or
                // one unit away at a random angle.
                var pos = targetRoot.position +
                          Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector3.right *
                          Random.Range(0, 2);
                // The pooled object is spawned on the network before Fire sets its owner and
                // position.
                NetworkServer.Spawn(go);

                go.GetComponent<HydraViperDropFire>().Fire(this.ID, pos);
            }
        };

        yield return new WaitForSeconds(t.Animation.Duration);
        
        callback?.Invoke();
    }

    public void FireAttackSector(System.Action callback, float delay = 0)
    {
        StartCoroutine(FireAttackSectorCoroutine(callback, delay));
    }

    private IEnumerator FireAttackSectorCoroutine(System.Action callback, float delay)
    {
        yield return new WaitForSeconds(delay);
        
        // Without a target at this point no animation plays and the callback runs right after the
        // delay.
        if (target != null)
        {
            // dir is captured once and then turned toward the target shot by shot across the four
            // shots.
            var dir = (target.transform.position - fireSector.transform.position).normalized;
            
            this.PlayAnimation(5, "fire_head_attack_ready", true);
            yield return new WaitForSeconds(1);

            for (int i = 0; i < 4; i++)
            {
                var t = this.PlayAnimation(5, "fire_head_attack", false, true, true);
                t.Event += (entry, e) =>
                {
                    if (e.Data.Name == "fire_head_attack")
                    {
                        if (target != null)
                        {
                            var dir2 = (target.transform.position - fireSector.transform.position).normalized;
                            // The z angle from 0 to 360 is remapped to -180 to 180, so 350 becomes
                            // -10 and the aim turns clockwise.
                            var angle = Quaternion.FromToRotation(dir, dir2).eulerAngles.z;

                            if (angle > 180)
                            {
                                angle -= 360;
                            }

                            // The aim always turns by a fixed 10 degrees, even when the remaining
                            // gap is smaller.
                            dir = Quaternion.Euler(0, 0, angle > 0 ? 10 : -10) * dir;
                        }

                        fireSector.Emit(dir);
                        
                        RpcEmitParticle4(fireSector.transform.position);
                    }
                };

                // Each of the four shots waits for the full attack animation before the next one
                // starts.
                yield return new WaitForSeconds(t.Animation.Duration);
            }
        }
        
        callback?.Invoke();
    }

    [ClientRpc]
    private void RpcEmitParticle4(Vector3 pos)
    {
        fireSector.EmitParticle(pos);
    }
}

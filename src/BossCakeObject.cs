/*
 * Runs a three-phase cake boss. Phase one fires a rotating set of sector-and-line emitters. Phase
 * two starts once health falls below 60%. Phase three, the UFO, starts below 30%. Spine animation
 * events start each attack on the server, and ClientRpc calls replay the matching particle effects
 * on clients. Level picks the idle and move animation names. While a break animation plays,
 * isSwitchLevel blocks any further phase change, and that animation's Complete callback moves
 * Level forward and turns the behaviour back on.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Mirror;
using NorbeVex;
using Spine;
using Spine.Unity;
using UnityEngine;

public class BossCakeObject : BossObject
{
    public BulletSetSectorAndLine[] emitter1F;
    private int emitterStep;
    private float[] baseSpeeds1F;
    private float baseUfoSpeed;
    public BulletEmitter ufoEmitter;
    public DamageObject blade_zone;
    public GameObject vaccumCleaner;
    public GameObject candleMissilePrefab;
    public BulletEmitter emitter2FBreak;
    public GameObject ufoShieldPrefab;
    private GameObject ufoShield;
    public int Level = 1;
    private bool isSwitchLevel;


    /// <summary>
    /// Base speeds are cached only on the first call, so a later Init scales from the originals
    /// instead of adding to an already raised speed. For example, a base of 5 with HardModeDegree 2
    /// gives 5.6 for each 1F emitter, and the UFO speed becomes its base plus 0.8.
    /// </summary>
    public override void Init(int? id = null)
    {
        base.Init(id);
        int multiple = GameManager.GetManager<LogicManager>().HardModeDegree;
        if (baseSpeeds1F == null)
        {
            baseSpeeds1F = new float[emitter1F.Length];
            for (int i = 0; i < emitter1F.Length; ++i)
            {
                baseSpeeds1F[i] = emitter1F[i].speed;
            }
            baseUfoSpeed = ufoEmitter.speed;
        }
        for (int i = 0; i < emitter1F.Length; ++i)
        {
            emitter1F[i].speed = baseSpeeds1F[i] + (0.3f * multiple);
        }
        ufoEmitter.speed = baseUfoSpeed + (0.4f * multiple);

        for (int i = 0; i < emitter1F.Length; ++i)
        {
            emitter1F[i].Init(ID, Faction);
        }
        ufoEmitter.Init(ID, Faction);
        blade_zone.Init(ID, Faction, blade_zone.damage
            , blade_zone.force,
                    blade_zone.critRate, blade_zone.critMultiple);
        emitter2FBreak.Init(ID, Faction);
        // Resets the phase state so a re-initialised boss starts at phase one and can change phase
        // again.
        Level = 1;
        isSwitchLevel = false;
        // On death the UFO shield, if there is one, shrinks to zero over 0.2 seconds.
        OnDead += () =>
        {
            if (ufoShield != null)
            {
                ufoShield.transform.DOScale(Vector3.zero, 0.2f);
            }
        };
        // The pulling effector is enabled only where NetworkServer is active, so the force is
        // applied on the server and not on pure clients.
        vaccumCleaner.GetComponent<PointEffector2D>().enabled = NetworkServer.active;
    }

    protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "1F_bullet_shoot")
        {
            BaseBulletShoot();
        }
        else if (e.Data.Name == "candlemissile_attack_enable")
        {
            StartCoroutine(CandleMissileAttack());
        }
        else if (e.Data.Name == "UFO_SHOOT")
        {
            UFOShoot();
        }
    }

    /// <summary>
    /// The shield is unspawned and the field cleared, so the next CakeBreak creates a new one.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        if (ufoShield != null)
        {
            ufoShield.SetActive(false);
            NetworkServer.UnSpawn(ufoShield);
            ufoShield = null;
        }
    }

    public override void FlipX(Vector2 direction)
    {
        //Spine CAKE 用翻轉會變形
    }

    /// <summary>
    /// A Level outside 1 to 3 keeps whatever idleAnimation was last set.
    /// </summary>
    public override void Idle()
    {
        switch (Level)
        {
            case 1:
                idleAnimation = "1F_idle";
                break;
            case 2:
                idleAnimation = "2F_idle";
                break;
            case 3:
                idleAnimation = "UFO_idle";
                break;
            default:
                break;
        }
        base.Idle();
    }

    public override void SeekTo(Vector2 endPos, System.Action callback, bool isInterrupt)
    {
        switch (Level)
        {
            case 1:
                moveAnimation = "1F_idle";
                break;
            case 2:
                moveAnimation = "2F_idle";
                break;
            case 3:
                moveAnimation = "UFO_run";
                break;
            default:
                break;
        }

        // Always passes false for isInterrupt, whatever the caller asked for.
        base.SeekTo(endPos, callback, false);
    }

    /// <summary>
    /// The thresholds are checked before base.OnDamage, using CurrentHp as it is when the hit
    /// arrives. For example, HpMax 1000 and CurrentHp 590 gives 0.59, which starts phase two.
    /// StopAllCoroutines also ends any candle-missile barrage still running. Level 3 has no further
    /// transition.
    /// </summary>
    public override void OnDamage(DamageInfo damageInfo)
    {
        if (!isSwitchLevel)
        {
            switch (Level)
            {
                case 1:
                    if (CurrentHp / HpMax < 0.6f)
                    {
                        StopAllCoroutines();
                        SwitchToLevelTwo();
                    }
                    break;
                case 2:

                    if (CurrentHp / HpMax < 0.3f)
                    {
                        StopAllCoroutines();
                        CakeBreak();
                    }
                    break;
                default:
                    break;
            }
        }
        base.OnDamage(damageInfo);
    }

    /// <summary>
    /// Called on the server; the RPC shows the vacuum object on every client.
    /// </summary>
    public void StartSuperSaw()
    {
        RpcStartSuperSaw();
    }

    [ClientRpc]
    private void RpcStartSuperSaw()
    {
        vaccumCleaner.SetActive(true);
    }

    public void EndSuperSaw()
    {
        RpcEndSuperSaw();
    }

    [ClientRpc]
    public void RpcEndSuperSaw()
    {
        vaccumCleaner.SetActive(false);
    }

    // Called By Animation Event 
    private void BaseBulletShoot()
    {
        emitter1F[emitterStep].Emit();
        RpcEmitParticle1(emitterStep, emitter1F[emitterStep].transform.position);

        emitterStep++;
        if (emitterStep > emitter1F.Length - 1)
        {
            emitterStep = 0;
        }
    }

    [ClientRpc]
    private void RpcEmitParticle1(int index, Vector3 pos)
    {
        emitter1F[index].EmitParticle(pos);
    }

    private void UFOShoot()
    {
        if (target == null)
        {
            return;
        }
        // Aims at the target's position shifted by a random integer offset on each axis, then
        // normalises it into a direction.
        Vector3 direction = ((target.position + new Vector3(Random.Range(-5, 5), Random.Range(-5, 5))) - transform.position).normalized;
        ufoEmitter.Emit(direction);
        RpcEmitParticle2(ufoEmitter.transform.position);
    }

    [ClientRpc]
    private void RpcEmitParticle2(Vector3 pos)
    {
        ufoEmitter.EmitParticle(pos);
    }

    /// <summary>
    /// Fires up to 8 missiles, one per second. Each one lands within 2 units of the target's
    /// position at that moment. The barrage stops early if the target is lost.
    /// </summary>
    private IEnumerator CandleMissileAttack()
    {

        for (int i = 0; i < 8; ++i)
        {
            if (target == null)
            {
                yield break;
            }
            Vector3 pos = target.position + new Vector3(Random.Range(-2f, 2f), Random.Range(-2f, 2f));
            var go = PoolManager.SharedInstance.GetEntity(candleMissilePrefab);
            NetworkServer.Spawn(go);
            go.GetComponent<CandleMissile>().Fire(ID, pos);
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Behaviour stays off while "1F_break" plays, so the AI cannot act during the transition. The
    /// Complete callback restores it and sets Level 2.
    /// </summary>
    private void SwitchToLevelTwo()
    {
        isSwitchLevel = true;
        behavior.enabled = false;
        PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXSmokeXL).transform.position = Center.position;
        spine.state.SetAnimation(0, "1F_break", false).Complete += x =>
        {
            isSwitchLevel = false;
            Level = 2;
            behavior.enabled = true;
        };
    }

    // second dead
    private void CakeBreak()
    {
        isSwitchLevel = true;
        behavior.enabled = false;
        // Unlike phase two, this smoke is spawned through an RPC on the client manager.
        ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXSmokeXL, Center.position, Quaternion.identity);
        emitter2FBreak.Emit();
        RpcEmitParticle3(emitter2FBreak.transform.position);

        // The shield comes from the pool, follows Center, and is network-spawned. OnDisable and
        // OnDead clean it up.
        ufoShield = PoolManager.SharedInstance.GetEntity(ufoShieldPrefab);
        ufoShield.GetComponent<FollowTarget>().SetTarget(Center);
        NetworkServer.Spawn(ufoShield);
        spine.state.SetAnimation(0, "2F_break", false).Complete += x =>
        {
            isSwitchLevel = false;
            Level = 3;
            // From phase three on, the boss is flagged weak.
            isWeak = true;
            behavior.enabled = true;
        };
    }

    [ClientRpc]
    private void RpcEmitParticle3(Vector3 pos)
    {
        emitter2FBreak.EmitParticle(pos);
    }
}

/*
 * Controls a boss that switches between a shielded state and a weak state. The shield's maximum is
 * a quarter of max HP. When the shield runs out, or an ally AOE hit lands, the boss turns weak: it
 * loses its shield and, if it can spare it, an eighth of max HP. It also records the time, so
 * CanHealWeak turns true after healCoolDown seconds. Each state change is mirrored to clients
 * through ClientRpcs that swap the skin and play effects. Init rescales the sector attack, minion
 * alertness and besiege range by hard-mode degree, starting from base values saved in Awake.
 */
using DG.Tweening;
using NorbeVex;
using Spine.Unity;
using UnityEngine;
using Mirror;

public class BossTowserObject : BossObject, ISummonControl
{
    public float healCoolDown = 5f;
    public AOECreater landAOE;
    public EnemyType minion;
    public BulletSetSector sector;
    public GameObject againstPlayerDmg;
    public GameObject breakShieldPrefab;
    public Transform breakShieldTransform;


    public override float ShieldMax => HpMax / 4f;

    private Vector3 targetPos;
    public Vector3 TargetPos { set => targetPos = value; }

    private float weakTime;
    /// <summary>
    /// True only while weak and once more than healCoolDown seconds have passed since weakTime was
    /// set.
    /// </summary>
    public bool CanHealWeak{ get => isWeak && healCoolDown + weakTime < Time.time;  }

    private bool isMinionAlert;
    private float baseSpeed;
    private float baseAngle;
    private int baseBulletCount;
    private float baseBesiegeRange;

    protected override void Awake()
    {
        base.Awake();
        EnemySpawn.PreloadEnemy(minion);
        baseSpeed = sector.speed;
        baseAngle = sector.angle;
        baseBulletCount = sector.bulletCount;
        baseBesiegeRange = besiegeRange;
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        ExitWeakStatus();
        int degree = GameManager.GetManager<LogicManager>().HardModeDegree;
        sector.speed = baseSpeed + degree * 0.4f;
        // Degree 3 gives 3 * 15 / 2f = 22.5, which is cut to 22 extra degrees.
        sector.angle = baseAngle + (int)(degree * 15 / 2f);
        // Degree 3 gives 1.5, cut to 1 extra bullet.
        sector.bulletCount = baseBulletCount + (int)(degree * 0.5f);
        // Minions start alerted from degree 5 and up.
        isMinionAlert = degree >= 5;
        // Degree 4 takes 2 off the range, and the result is clamped so it never drops below zero.
        besiegeRange = Mathf.Max(0f, baseBesiegeRange - degree * 0.5f);

        sector.Init(ID, Faction);

        CurrentShield = ShieldMax;
        EnableAgainstPlayerCollider(true);
        OnDead += () =>
        {
            EnableAgainstPlayerCollider(false);
        };
    }

    protected override void OnSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "sneeze_shoot")
        {
            // It aims at the last position given through TargetPos, not at a live target.
            Vector2 dir = targetPos - sector.transform.position;
            sector.Emit(dir);
            RpcEmitParticle(sector.transform.position);
        }
    }

    [ClientRpc]
    private void RpcEmitParticle(Vector3 pos)
    {
        sector.EmitParticle(pos);
    }


    protected override void Hurt(DamageInfo damageInfo)
    {
        base.Hurt(damageInfo);
        // The early return means a boss that is already weak cannot take the weak penalty again.
        if (!isAlive || isWeak)
            return;

        if(CurrentShield <= 0 || (damageInfo.category == DamageCategory.AOE && damageInfo.faction == FactionType.Ally))
        {
            EnterWeakStatus();
            // With HpMax 800, the 100 HP penalty applies only when more than 100 HP remain, so it
            // can never bring HP to zero.
            if(CurrentHp > HpMax / 8f)
                CurrentHp -= HpMax / 8f;
        }
    }

    public override void EnterWeakStatus()
    {
        base.EnterWeakStatus();
        CurrentShield = 0f;
        RpcEnterWeakStatus();
        // The timestamp starts the healCoolDown window checked by CanHealWeak.
        weakTime = Time.time;
    }

    [ClientRpc]
    private void RpcEnterWeakStatus()
    {
        spine.skeleton.SetSkin("towser_weak");
        spine.skeleton.SetSlotsToSetupPose();
        PoolManager.SharedInstance.GetTempEntity(breakShieldPrefab).transform.position = breakShieldTransform.position;
    }

    public override void ExitWeakStatus()
    {
        base.ExitWeakStatus();
        CurrentShield = ShieldMax;
        RpcExitWeakStatus();
    }

    [ClientRpc]
    private void RpcExitWeakStatus()
    {
        spine.skeleton.SetSkin("towser_heathy");
        spine.skeleton.SetSlotsToSetupPose();
    }

    public void CreateAroundAOE()
    {
        landAOE.Init(ID, Faction, null, 0, 0, 2f);
        landAOE.Create();
        RpcAoeCreateFX();
    }

    [ClientRpc]
    void RpcAoeCreateFX()
    {
        landAOE.CreateFX();
    }

    public void EnableAgainstPlayerCollider(bool value)
    {
        againstPlayerDmg.SetActive(value);
    }

    bool ISummonControl.IsSummonMAX() { return false; }

    public void SummonMinion()
    {
        // The int overload excludes the maximum, so this spawns 5 to 8 minions.
        int count = Random.Range(5, 9);
        for (int i = 0; i < count; i++)
        {
            // The int ranges give only -1 or 0 on each axis.
            Vector3 pos = transform.position + new Vector3(Random.Range(-1, 1), Random.Range(-1, 1));
            GameObject minionObj = EnemySpawn.CreateEnemy(minion, pos, isMinionAlert);
            // The null check skips any spawn for which CreateEnemy returned nothing.
            if(minionObj != null)
                minionObj.AddComponent<SummonMinion>().SetMaster(this);
        }
    }

    void ISummonControl.OnMinionDead() { }
}

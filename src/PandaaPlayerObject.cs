/*
 * Gives a player two forms, panda and bamboo. Lethal damage as a panda plays a death animation,
 * and its bambooDropFinish event spawns a DeadPandaa, adds BuffBamboo and starts damage immunity,
 * while death as bamboo is handed to the base class. In bamboo form, CurrentHp and HpMax read and
 * write separate bamboo values through the same buff hooks. TurnToPandaa and TurnToBamboo shift
 * moveSpeedInitial and use RPCs to swap the clients' body form and avatar. Rage replaces weapon
 * attacks with a cooldown-timed kongfu hit.
 */
using Spine;
using Spine.Unity;
using System;
using UnityEngine;
using Mirror;
using UnityEngine.Rendering.PostProcessing;

public class PandaaPlayerObject : PlayerObject
{
    #region 熊猫身份

    /// <summary>
    /// Panda form data, copied from initalBodyData in RpcInit so that RpcTurnToPandaa can restore
    /// it.
    /// </summary>
    BodyFormData pandaaData;

    public BodyFormData bambooData;

    public float bambooHpMax = 1f;

    float bambooHp;

    /// <summary>
    /// Added to moveSpeedInitial on becoming bamboo and subtracted on returning; the IsBamboo
    /// guards keep repeated calls from stacking it.
    /// </summary>
    public float bambooAddSpped;

    public bool IsBamboo { get; private set; }

    public override float CurrentHp
    {
        get
        {
            return IsBamboo ? bambooHp : base.CurrentHp;
        }
        set
        {
            if (IsBamboo)
            {
                // Each buff may rewrite the new value from the old one, in list order; iterating a
                // copy lets a buff change buffList during the loop.
                foreach (var p in buffList.ToArray())
                {
                    value = p.OnHpChange(bambooHp, value);
                }

                // Clamped at zero; for example, -0.4 becomes 0.
                bambooHp = value >= 0 ? value : 0;
                // Re-runs the base setter with its current value when bamboo HP changes.
                base.CurrentHp = base.CurrentHp;
            }
            else
            {
                base.CurrentHp = value;
            }
        }
    }

    public override float HpMax
    {
        get
        {
            return IsBamboo ? bambooHpMax : base.HpMax;
        }
        set
        {
            if (IsBamboo)
            {
                foreach (var p in buffList.ToArray())
                {
                    value = p.OnHpMaxChange(bambooHpMax, value);
                }

                bambooHpMax = value;
            }
            else
            {
                // Base max HP changes only in panda form, so the bamboo value never replaces it.
                base.HpMax = value;
            }
        }
    }

    public bool IsRage { get; set; }

    public override Sprite Avatar => Resources.Load<Sprite>($"Textures/PlayerAvatar/{(IsBamboo ? key + "Bamboo" : key)}");

    public override void Init(int? id = null)
    {
        base.Init(id);

        RpcInit();
        // Does nothing unless the player is already bamboo.
        TurnToPandaa();
    }

    [ClientRpc]
    void RpcInit()
    {
        pandaaData = initalBodyData;
    }

    public override void Revive()
    {
        base.Revive();
        RemoveBuff<BuffBamboo>();
    }

    public override bool TryDead(bool isKilled = false)
    {
        if (IsBamboo)
        {
            // Bamboo form dies through the base logic.
            return base.TryDead(isKilled);
        }

        LockBody("PandaDead");
        HideCurrentWeapon("PandaDead");

        // Returns false at once; the form change happens later, when the animation's
        // bambooDropFinish event fires.
        PlayAnimation(1, "dead", false, true, false).Event += (x, y) =>
        {
            if (y.Data.Name == "bambooDropFinish")
            {
                // Skips the event if bamboo form was reached before it fired.
                if (IsBamboo)
                {
                    return;
                }

                UnlockBody("PandaDead");
                ShowCurrentWeapon("PandaDead");

                Instantiate(Resources.Load<GameObject>("Player/DeadPandaa"), transform.position, transform.rotation).GetComponent<DeadPandaa>().Setup(this);
                AddBuff(new BuffBamboo());
                // Offsets the player by 0.3 on x and -0.2 on y from the spawned DeadPandaa.
                transform.position = transform.position + new Vector3(.3f, -.2f, 0);
                StartCoroutine(IgnoreDamage(true));
            }
        };

        return false;
    }

    public void TurnToPandaa()
    {
        if (!IsBamboo)
        {
            return;
        }

        IsBamboo = false;
        moveSpeedInitial -= bambooAddSpped;

        // While piloting, clients keep the robot form and their initalBodyData is left unchanged.
        if (!IsRobotDriver)
        {
            RpcTurnToPandaa();
        }

        // IsBamboo is already false here, so this writes panda HP through the base setter.
        CurrentHp = 2;
    }

    [ClientRpc]
    void RpcTurnToPandaa()
    {
        IsBamboo = false;

        initalBodyData = pandaaData;
        SetBodyForm(pandaaData);
        AvatarChangedInvoke();
    }

    public void TurnToBamboo()
    {
        if (IsBamboo)
        {
            return;
        }

        IsBamboo = true;
        moveSpeedInitial += bambooAddSpped;

        if (!IsRobotDriver)
        {
            RpcTurnToBamboo();
        }

        // IsBamboo is already true, so this goes through the bamboo setter, where buffs may alter
        // it.
        CurrentHp = bambooHpMax;
    }

    [ClientRpc]
    void RpcTurnToBamboo()
    {
        IsBamboo = true;

        initalBodyData = bambooData;
        SetBodyForm(bambooData);
        AvatarChangedInvoke();
    }

    #endregion

    #region Rage

    /// <summary>
    /// Minimum seconds between rage hits; each Rage call overwrites it.
    /// </summary>
    float attackCoolDown = 0.2f;

    public void Rage(float attackCoolDown)
    {
        IsRage = true;
        this.attackCoolDown = attackCoolDown;

        ResetCurrentWeapon();
        SetCanNotBeHurt("PandaKongfu");
        // Restarts the alternation so the first rage hit plays attack.
        rageAttackIndex = 0;
        RpcRage();
    }

    [ClientRpc]
    void RpcRage()
    {
        rageParticle.SetActive(true);
        PoolManager.SharedInstance.GetEntity(rageFXPrefab, 1, false).transform.position = Center.position;
    }

    public void CancelRage()
    {
        IsRage = false;

        // IsRage is cleared first because SetupCurrentWeapon returns early while raging.
        SetupCurrentWeapon();
        SetCanBeHurt("PandaKongfu");
        RpcCancelRage();
        StartCoroutine(IgnoreDamage(false));
    }

    [ClientRpc]
    void RpcCancelRage()
    {
        rageParticle.SetActive(false);
    }

    float lastAttackTime;
    int rageAttackIndex;
    public GameObject rageParticle;
    public GameObject rageFXPrefab;
    public DamageObject kongfuDmgEntity;

    public override void UseActiveItem()
    {
        // Active items cannot be used in bamboo form.
        if (IsBamboo)
        {
            return;
        }
        base.UseActiveItem();
    }

    public override void SetupCurrentWeapon()
    {
        if (IsRage)
        {
            return;
        }
        base.SetupCurrentWeapon();
    }

    public override bool Reload()
    {
        if (IsRage)
        {
            // Reloading is refused while raging.
            return false;
        }
        return base.Reload();
    }

    public override bool CanAttack()
    {
        if (IsRage)
        {
            // For example, with attackCoolDown 0.2 and the last hit at 5.0, the next hit is
            // allowed after 5.2.
            return lastAttackTime + attackCoolDown < Time.time;
        }
        return base.CanAttack();
    }

    public override void AttackStart()
    {
        if (IsRage)
        {
            // Rage hits happen only in Attack, so the start and end hooks are skipped.
            return;
        }
        base.AttackStart();
    }

    public override void Attack()
    {
        if (IsRage)
        {
            if (CanAttack())
            {
                lastAttackTime = Time.time;
                var dmgEntity = kongfuDmgEntity;
                // The single kongfu damage object is deactivated, reinitialised and reactivated
                // for each hit.
                dmgEntity.gameObject.SetActive(false);
                // The integer Random.Range returns 10 to 14, which is then scaled by
                // DamageMultiple; for example, 12 with a multiple of 1.5 gives 18.
                dmgEntity.Init(ID, Faction, UnityEngine.Random.Range(10, 15) * DamageMultiple, 5f, 0f, 2f, null);
                dmgEntity.gameObject.SetActive(true);
                // Even indices play attack and odd ones play attackSub.
                PlayAnimation(2, rageAttackIndex % 2 == 0 ? "attack" : "attackSub", false, true, true);
                rageAttackIndex++;
            }
        }
        else
        {
            base.Attack();
        }
    }

    public override void AttackEnd()
    {
        if (IsRage)
        {
            return;
        }
        base.AttackEnd();
    }

    #endregion
}

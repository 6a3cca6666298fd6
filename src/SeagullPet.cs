/*
 * Runs a player-faction seagull pet that attacks only while an attack window is open. The window
 * opens when the master is hurt while the room is locked, as tracked by server-side lock and
 * unlock events. It closes when openAttackDuration has passed with a target set, or when the room
 * unlocks. The behavior tree reads the "OpenAttack" variable, and attacks switch a damage object
 * on and then off, which starts the cooldown.
 */
using UnityEngine;
using NorbeVex;
using Mirror;

public class SeagullPet : CreatureObject
{
    public DamageObject reboundDamage;
    public DamageObject attackDamage;

    private bool isLock;
    private float lastAttackTime;
    private float lastOpenAttackTime;
    private CreatureObject hurtMaster;

    public float attackCoolDown = 5f;
    public float openAttackDuration = 10f;

    protected override void Awake()
    {
        base.Awake();

        EventDispatcher.Instance.AddListener<LockRoomEvent>(LockRoom);
        EventDispatcher.Instance.AddListener<UnlockRoomEvent>(OnUnlockRoom);

        Faction = Faction.Player;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        EventDispatcher.Instance.RemoveListener<LockRoomEvent>(LockRoom);
        EventDispatcher.Instance.RemoveListener<UnlockRoomEvent>(OnUnlockRoom);

        if (hurtMaster != null)
            hurtMaster.OnHurt -= OnMasterHurt;
    }

    public override void Init(int? id = null)
    {
        base.Init(id);

        reboundDamage.gameObject.SetActive(true);
        reboundDamage.Init(ID, Faction);
        reboundDamage.OnDamageMutex += () =>
        {
            PlayAnimation(1, "attack", false, true);
        };

        attackDamage.Init(ID, Faction);
        attackDamage.OnDamage += () =>
        {
            PlayAnimation(1, "attack", false, true);
        };
        attackDamage.gameObject.SetActive(false);

        // Unhooking first keeps a repeated Init from leaving a handler on an earlier master or
        // adding it twice.
        if (hurtMaster != null)
            hurtMaster.OnHurt -= OnMasterHurt;

        hurtMaster = GetComponent<PetObjectAddon>().master;
        if (hurtMaster != null)
        {
            hurtMaster.OnHurt += OnMasterHurt;
        }
    }

    private void OnMasterHurt(DamageInfo damageInfo)
    {
        if (isLock)
        {
            OpenAttack();
        }
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();

        // With openAttackDuration 10 and a window opened at time 20, the window closes on the
        // first update after 30 in which a target is set.
        if (target != null && lastOpenAttackTime + openAttackDuration < Time.time)
        {
            CloseAttack();
        }
    }

    public override bool CanAttack()
    {
        // With the default 5-second cooldown and an AttackEnd at time 12, attacks are allowed
        // again once the time passes 17.
        return (lastAttackTime + attackCoolDown < Time.time);
    }

    public override void AttackStart()
    {
        attackDamage.gameObject.SetActive(true);
    }

    public override void AttackEnd()
    {
        attackDamage.gameObject.SetActive(false);

        lastAttackTime = Time.time;

        StopMove();
    }

    void LockRoom(LockRoomEvent e)
    {
        // Only the server updates isLock; on clients it stays false, so the master's hurt events
        // never open an attack there.
        if (!NetworkServer.active)
        {
            return;
        }

        isLock = true;
    }

    void OnUnlockRoom(UnlockRoomEvent e)
    {
        if (!NetworkServer.active)
        {
            return;
        }

        isLock = false;

        CloseAttack();
    }

    void OpenAttack()
    {
        behavior.SetVariableValue("OpenAttack", true);
        lastOpenAttackTime = Time.time;
    }

    void CloseAttack()
    {
        behavior.SetVariableValue("OpenAttack", false);
        target = null;
    }
}

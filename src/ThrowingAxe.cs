/*
 * Melee axe whose charged attack throws it. The weapon hides, the owner switches away, and
 * CanAttack refuses until HealAx runs when the thrown AxDamage resets. InitDamageFunction sets up
 * the thrown entity on the server and, through RpcInitDamage, on clients.
 */
using Mirror;
using UnityEngine;

public class ThrowingAxe : MeleeWeapon
{
    public GameObject damageEntity1;
    public GameObject damageEntity2;

    public AnimationCurve speedCurve;
    public AnimationCurve speedCurve2;

    public SoundMod backSoundMod;


    private int accumulatedLevel;
    private bool isAttacking;

    public override bool CanAttack()
    {
        return base.CanAttack() && !isAttacking;
    }

    protected override void AttackInside(AttackInfo info)
    {
        accumulatedLevel = info.accumulatedLevel;
        float ddmg = damage;
        if (info.accumulatedLevel < 1)
        {
            damageEntity = damageEntity1;
        }
        else
        {
            isAttacking = true;
            Hide("Attacking");
            owner.Switch();
            damageEntity = damageEntity2;
            // Charged throws deal triple damage, and damage is restored after base.AttackInside,
            // so only the entity spawned in between carries the tripled value.
            Networkdamage = damage * 3;
        }
        base.AttackInside(info);
        Networkdamage = ddmg;
    }

    protected override void InitDamage(GameObject obj, AttackInfo info)
    {
        base.InitDamage(obj, info);
        RpcInitDamage(obj, accumulatedLevel);
        InitDamageFunction(obj, accumulatedLevel);
    }

    [ClientRpc]
    private void RpcInitDamage(GameObject obj, int accumulatedLevel) {
        if (NetworkServer.active) return;
        InitDamageFunction(obj, accumulatedLevel);
    }

    private void InitDamageFunction(GameObject obj, int accumulatedLevel) {
        // Level 2 or more flies on speedCurve2, level 1 on speedCurve, and the entity is left
        // unchanged below 1; only the server sets resetAction, so HealAx runs there.
        if (accumulatedLevel >= 2)
        {
            AxDamage axDamage = obj.GetComponent<AxDamage>();
            axDamage.weapon = this;
            if (NetworkServer.active) axDamage.resetAction = HealAx;
            axDamage.speedCurve = speedCurve2;
        }
        else if (accumulatedLevel >= 1)
        {
            AxDamage axDamage = obj.GetComponent<AxDamage>();
            axDamage.weapon = this;
            if (NetworkServer.active) axDamage.resetAction = HealAx;
            axDamage.speedCurve = speedCurve;
        }
    }

    public void HealAx()
    {
        if (isAttacking)
        {
            isAttacking = false;
            Show("Attacking");
            RpcHealAx();
            // Switches back to the axe only if the owner is not already holding it.
            if(owner!=null&&owner.CurrentWeapon!=this)
                owner.Switch();
        }
    }

    [ClientRpc]
    private void RpcHealAx() {
        if (backSoundMod != null)
            backSoundMod.Play();
    }
}

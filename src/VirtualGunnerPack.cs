/*
 * Defines buffs that change a player's summon skill or a weapon's stats, plus buffs that attach
 * extra behaviour to each damage object a weapon spawns. Stat buffs add to a field of the target
 * weapon in OnCast and subtract the same amount in OnRemove. On-hit buffs instead add an Effect to
 * every DamageObject passed to OnDamageEntitySpawn. Most buffs read their strength from a switch
 * on Level in which any level other than 1 to 3 yields zero. GetInfo puts that strength into the
 * localized text found under keyName plus "_info".
 */
using I2.Loc;
using UnityEngine;
/// <summary>
/// Raises the shot count of the player's current skill while the talent is active, assuming that
/// skill is a SummonShadowItem.
/// </summary>
public class TalentSummonMoreShadow : TalentBuff
{
    int increaseValue;
    public TalentSummonMoreShadow(int count)
    {
        this.increaseValue = count;
    }
    /// <summary>
    /// Runs only after the base cast succeeds. With no current skill it logs an error and returns
    /// false without touching any count.
    /// </summary>
    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        PlayerObject player = target as PlayerObject;
        if (player.currentSkill == null)
        {
            Debug.LogError("Need setup skill!");
            return false;
        }
        (player.currentSkill as SummonShadowItem).count += increaseValue;
        return true;
    }
    /// <summary>
    /// Takes back the same increaseValue added in OnCast, so the count returns to its earlier value
    /// only if the current skill has not been swapped in between.
    /// </summary>
    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        ((target as PlayerObject).currentSkill as SummonShadowItem).count -= increaseValue;
    }
}
/// <summary>
/// Gathers timing and counts for one weapon, and gives itself to each spawned damage object through
/// EffectDebug.
/// </summary>
public class DebugWeaponBuff : WeaponBuff
{
    public float startTime, endTime;
    public int attackCount;
    public int damageEntitySpawnCount;
    public int reloadCount;
    public float reloadTimer;
    public int hitCount;
    public int critCount;
    public float critDamage;
    public float allDamage;
    /// <summary>
    /// The two extremes are starting values, so the first real damage compared against them is
    /// lower than minDamage and higher than maxDamage.
    /// </summary>
    public float minDamage = float.MaxValue;
    public float maxDamage = float.MinValue;
    /// <summary>
    /// Time from the first to the last attack since the cast. For example, a first attack at 10s
    /// and a last attack at 25s give 15.
    /// </summary>
    public float Timer
    {
        get { return endTime - startTime; }
    }
    /// <summary>
    /// Does not call base.OnCast. It sets target itself and resets startTime to 0, which marks that
    /// no attack has been seen yet.
    /// </summary>
    public override bool OnCast(Weapon target)
    {
        this.target = target;
        startTime = 0;
        return true;
    }
    public override void OnAttack(AttackInfo info)
    {
        attackCount++;
        // Zero is the "not started" marker, so only the first attack after a cast records the
        // start time. Every attack moves endTime forward.
        if (startTime == 0)
            startTime = Time.time;
        endTime = Time.time;
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        damageEntitySpawnCount++;
        // Each damage object gets its own EffectDebug that holds a reference back to this buff.
        dmg.AddEffect(new EffectDebug(this));
    }
    public override void OnReload()
    {
        reloadCount++;
        // Adds the weapon's reload time once per reload, so reloadTimer is the sum of all reload
        // durations.
        reloadTimer += target.ReloadTime;
    }

}
public class WeaponBuffAddAttackFrequency : WeaponBuff
{
    /// <summary>
    /// Gives the bonus added to the attack rate multiplier: 0.1, 0.3 or 0.6 for levels 1 to 3, and
    /// 0 for any other level.
    /// </summary>
    float GetRatio()
    {
        float ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 0.1f;
                break;
            case 2:
                ratio = 0.3f;

                break;
            case 3:
                ratio = 0.6f;

                break;
            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        // The ratio is shown as a percentage. Level 2 passes 30 into the {0} slot of the
        // translated string.
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    public override bool OnCast(Weapon target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        // Writes through the Network-prefixed setter, starting from the current attackRateMultiple
        // so that stacked buffs add up.
        target.NetworkattackRateMultiple = target.attackRateMultiple + GetRatio();
        return true;
    }
    public override void OnRemove()
    {
        base.OnRemove();
        // GetRatio is computed again here, so the amount removed matches the amount added only if
        // Level has not changed since the cast.
        target.NetworkattackRateMultiple = target.attackRateMultiple - GetRatio();
    }
}
public class WeaponBuffAddCritDamage : WeaponBuff
{
    /// <summary>
    /// Crit damage multiplier bonus for each level: 0.3, 0.7 or 1.4.
    /// </summary>
    float GetRatio()
    {
        float ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 0.3f;
                break;
            case 2:
                ratio = 0.7f;
                break;
            case 3:
                ratio = 1.4f;
                break;

            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    public override bool OnCast(Weapon target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        target.critDamageMultiple += GetRatio();
        return true;
    }
    public override void OnRemove()
    {
        base.OnRemove();
        // Like the cast, this depends on Level being the same as when the buff was applied.
        target.critDamageMultiple -= GetRatio();
    }
}
public class WeaponBuffAddCritRate : WeaponBuff
{
    /// <summary>
    /// Crit rate bonus for each level: 0.25, 0.4 or 0.5, added straight to critRate.
    /// </summary>
    float GetRatio()
    {
        float ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 0.25f;
                break;
            case 2:
                ratio = 0.4f;
                break;
            case 3:
                ratio = 0.5f;
                break;
            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    public override bool OnCast(Weapon target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        // Level 1 raises a critRate of 0.1 to 0.35.
        target.NetworkcritRate = target.critRate + GetRatio();
        return true;
    }
    public override void OnRemove()
    {
        base.OnRemove();
        target.NetworkcritRate = target.critRate - GetRatio();
    }
}
public class WeaponBuffAddDamage : WeaponBuff
{
    /// <summary>
    /// Keeps the exact amount added, so OnRemove subtracts the same value even if Level or the
    /// original damage changes later.
    /// </summary>
    float increaseDamage;
    float GetRatio()
    {
        float ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 0.1f;
                break;
            case 2:
                ratio = 0.3f;

                break;
            case 3:
                ratio = 0.6f;

                break;
            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    public override bool OnCast(Weapon target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        // Based on the weapon's original damage rather than its current damage, so stacking buffs
        // does not compound. An original damage of 50 at level 2 gives 15.
        increaseDamage = target.GetWeaponOriginalDamage() * GetRatio();
        target.Networkdamage = target.damage + increaseDamage;
        return true;
    }
    public override void OnRemove()
    {
        base.OnRemove();
        target.Networkdamage = target.damage - increaseDamage;
    }
}
public class WeaponBuffAddForce : WeaponBuff
{
    /// <summary>
    /// The force that was added, kept for OnRemove.
    /// </summary>
    float value;
    float GetRatio()
    {
        float ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 0.3f;
                break;
            case 2:
                ratio = 0.6f;

                break;
            case 3:
                ratio = 1f;

                break;
            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    public override bool OnCast(Weapon target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        // A floor of half a point per level applies. A defined Force of 2 at level 1 gives
        // max(0.5, 0.6) = 0.6, and a Force of 0 at level 3 gives max(1.5, 0) = 1.5.
        value = Mathf.Max(Level * 0.5f, target.GetWeaponDefine().Force * GetRatio());
        target.force += value;
        return true;
    }
    public override void OnRemove()
    {
        base.OnRemove();
        target.force -= value;
    }
}
/// <summary>
/// Scales the magazine capacity of ranged weapons. On any other weapon type it changes nothing,
/// though GetInfo still shows the percentage.
/// </summary>
public class WeaponBuffAddMagazineCapacity : WeaponBuff
{
    int value;
    float GetRatio()
    {
        float ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 0.3f;
                break;
            case 2:
                ratio = 0.6f;

                break;
            case 3:
                ratio = 1f;

                break;
            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    public override bool OnCast(Weapon target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        // The type check is repeated in OnRemove, so a non-ranged weapon is left untouched on both
        // cast and removal.
        if (target is RangedWeapon)
        {
            (target as RangedWeapon).MagazineCapacityMultiply += GetRatio();
        }
        return true;
    }
    public override void OnRemove()
    {
        base.OnRemove();
        if (target is RangedWeapon)
        {
            (target as RangedWeapon).MagazineCapacityMultiply -= GetRatio();
        }
    }
}
public class WeaponBuffAddRange : WeaponBuff
{
    /// <summary>
    /// The range that was added, stored after the melee reduction so that OnRemove and the scaling
    /// of damage objects use the same number.
    /// </summary>
    float value;
    float GetRatio()
    {
        float ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 0.3f;
                break;
            case 2:
                ratio = 0.6f;

                break;
            case 3:
                ratio = 1f;

                break;
            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    public override bool OnCast(Weapon target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        // Based on the defined Range, not the current range. A Range of 10 at level 2 gives 6, and
        // a melee weapon keeps 60% of that, which is 3.6.
        value = target.GetWeaponDefine().Range * GetRatio();
        if (target is MeleeWeapon)
        {
            value *= 0.6f;
        }
        target.Networkrange = target.range + value;

        return true;
    }
    public override void OnRemove()
    {
        base.OnRemove();
        target.Networkrange = target.range - value;
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        if (target is MeleeWeapon)
        {
            // For melee weapons each damage object also grows by half the added range on every
            // axis. A value of 3.6 adds 1.8 to x, y and z of its local scale.
            dmg.transform.localScale += Vector3.one * value / 2f;
        }
    }
}
public class WeaponBuffAddReloadRate : WeaponBuff
{
    /// <summary>
    /// Reload rate multiplier bonus for each level: 0.3, 0.5 or 0.7.
    /// </summary>
    float GetRatio()
    {
        float ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 0.3f;
                break;
            case 2:
                ratio = 0.5f;

                break;
            case 3:
                ratio = 0.7f;

                break;

            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        // Level 3 uses its own "_info_3" text, since it also describes the guaranteed crit given
        // after each reload.
        if (Level == 3)
        {
            return string.Format(LocalizationManager.GetTranslation(keyName + "_info_3"), GetRatio() * 100);
        }
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    public override bool OnCast(Weapon target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        target.reloadRateMultiple += GetRatio();
        return true;
    }
    /// <summary>
    /// From level 3, every finished reload adds a new WeaponBuffCertainCritNextAttack to the
    /// weapon.
    /// </summary>
    public override void OnReloadFinish()
    {
        if (Level >= 3)
        {
            target.AddBuff(new WeaponBuffCertainCritNextAttack());
        }
    }
    public override void OnRemove()
    {
        base.OnRemove();
        target.reloadRateMultiple -= GetRatio();
    }
}
/// <summary>
/// Gives each damage object an area effect sized from that object's own damage.
/// </summary>
[System.Serializable]
public class WeaponBuffAoeAfterCrit : WeaponBuff
{
    float GetRatio()
    {
        float ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 0.2f;
                break;
            case 2:
                ratio = 0.5f;

                break;
            case 3:
                ratio = 1.0f;

                break;
            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        // The area amount is fixed when the damage object spawns. A damage of 40 at level 2 gives
        // 20.
        dmg.AddEffect(new EffectAoeAfterCrit(target.owner, GetRatio() * dmg.damage));
    }
}
/// <summary>
/// Passes Level straight to the penetration effect, with no table of its own.
/// </summary>
[System.Serializable]
public class WeaponBuffBulletPenetration : WeaponBuff
{
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        dmg.AddEffect(new EffectBulletPenetration(Level));
    }
}
[System.Serializable]
public class WeaponBuffBulletRefraction : WeaponBuff
{
    /// <summary>
    /// Bounce count for each level: 1, 2 or 4. GetInfo shows this count as it is, not as a
    /// percentage.
    /// </summary>
    int GetCount()
    {
        int ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 1;
                break;
            case 2:
                ratio = 2;

                break;
            case 3:
                ratio = 4;

                break;
            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetCount());
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        dmg.AddEffect(new EffectBulletRefraction(GetCount()));
    }
}
[System.Serializable]
public class WeaponBuffCooldownSkillWhenHit : WeaponBuff
{
    /// <summary>
    /// Cooldown amount for each level: 0.1, 0.2 or 0.4. Unlike the ratio buffs, GetInfo formats
    /// this raw value without multiplying by 100.
    /// </summary>
    float GetValue()
    {
        float value = 0f;
        switch (Level)
        {
            case 1:
                value = 0.1f;
                break;
            case 2:
                value = 0.2f;

                break;
            case 3:
                value = 0.4f;

                break;
            default:
                break;
        }
        return value;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetValue());
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        // The effect is tied to the weapon's owner, the creature whose skills it acts on, and
        // fires on hit.
        dmg.AddEffect(new EffectCooldownSkillWhen(target.owner, GetValue(), Effect.Timing.OnHit));
    }
}
/// <summary>
/// Variant of the hit cooldown buff whose amount comes from the constructor instead of from Level,
/// and which keeps the base GetInfo.
/// </summary>
public class WeaponBuffCooldownSkillWhenHit_Emy : WeaponBuff
{
    float value = 0;
    public WeaponBuffCooldownSkillWhenHit_Emy(float value)
    {
        this.value = value;
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        dmg.AddEffect(new EffectCooldownSkillWhen(target.owner, value, Effect.Timing.OnHit));
    }
}
[System.Serializable]
public class WeaponBuffDOTPoison : WeaponBuff
{

    bool isEffectOnlyCrit;
    /// <summary>
    /// The parameterless constructor defaults to poison on crits only, at level 1.
    /// </summary>
    public WeaponBuffDOTPoison() : this(true, 1) { }
    public WeaponBuffDOTPoison(bool isEffectOnlyCrit, int level)
    {
        this.isEffectOnlyCrit = isEffectOnlyCrit;
        Level = level;
    }
    float GetRatio()
    {
        float ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 0.35f;
                break;
            case 2:
                ratio = 0.75f;
                break;
            case 3:
                ratio = 1.5f;

                break;

            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);

        // The poison total is ratio times the spawn damage, split into thirds and passed with a
        // final argument of 3. A damage of 60 at level 1 gives 0.35 × 60 / 3 = 7.
        dmg.AddEffect(new EffectDOTPoison(target.ownerID, isEffectOnlyCrit, GetRatio() * dmg.damage / 3, 3));
    }
}
[System.Serializable]
public class WeaponBuffEnchantWhenHit : WeaponBuff
{
    public float duration;
    public float coolDown;
    /// <summary>
    /// Enchant ratio for each level: 0.2, 0.35 or 0.45. Duration and cooldown come from the
    /// constructor, not from Level.
    /// </summary>
    float GetRatio()
    {
        float value = 0;
        switch (Level)
        {
            case 1:
                value = 0.2f;
                break;
            case 2:
                value = 0.35f;
                break;
            case 3:
                value = 0.45f;
                break;

            default:
                break;
        }
        return value;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    /// <summary>
    /// Defaults used when no arguments are given: a duration of 5, a cooldown of 5 and level 1.
    /// </summary>
    public WeaponBuffEnchantWhenHit() : this(5f, 5f, 1) { }
    public WeaponBuffEnchantWhenHit(float duration, float coolDown, int level)
    {
        this.duration = duration;
        this.coolDown = coolDown;
        Level = level;
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);

        // A new EffectEnchantWhen is made for every damage object, using the ratio for the Level
        // at that moment.
        dmg.AddEffect(new EffectEnchantWhen(GetRatio(), duration, coolDown, Effect.Timing.OnHit));
    }
}
[System.Serializable]
public class WeaponBuffGetShieldWhenKill : WeaponBuff
{
    public float probability;
    /// <summary>
    /// By default a kill has a 0.05 chance to trigger the shield, at level 1.
    /// </summary>
    public WeaponBuffGetShieldWhenKill() : this(0.05f, 1) { }
    public WeaponBuffGetShieldWhenKill(float probability, int level)
    {
        this.probability = probability;
        Level = level;
    }
    int value;
    /// <summary>
    /// Shield count equal to Level for levels 1 to 3, and 0 otherwise.
    /// </summary>
    int GetCount()
    {
        int value = 0;
        switch (Level)
        {
            case 1:
                value = 1;
                break;
            case 2:
                value = 2;
                break;
            case 3:
                value = 3;
                break;

            default:
                break;
        }
        return value;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetCount());
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        // Gives the effect the weapon's owner, the chance and the count for the current level.
        var effect = new EffectGetShieldWhenKill(this.target.owner, probability, GetCount());
        dmg.AddEffect(effect);
    }
}
[System.Serializable]
public class WeaponBuffHealHpWhenKill : WeaponBuff
{
    public float value;
    /// <summary>
    /// The constructor sets only value; Level keeps whatever it was given elsewhere.
    /// </summary>
    public WeaponBuffHealHpWhenKill() : this(1) { }
    public WeaponBuffHealHpWhenKill(float value)
    {
        this.value = value;
    }
    /// <summary>
    /// Heal ratio for each level: 0.05, 0.1 or 0.2.
    /// </summary>
    float GetRatio()
    {
        float ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 0.05f;

                break;
            case 2:
                ratio = 0.1f;

                break;
            case 3:
                ratio = 0.2f;

                break;

            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        // Passes the weapon itself, not its owner, together with the level ratio and the flat
        // value.
        EffectHealHpWhenKill effect = new EffectHealHpWhenKill(target, GetRatio(), value);
        dmg.AddEffect(effect);
    }
}
public class WeaponBuffIncreaseAccuracy : WeaponBuff
{
    /// <summary>
    /// The amount taken from accuracyAdd, stored so that OnRemove adds back exactly that amount.
    /// </summary>
    public int value;
    public override bool OnCast(Weapon target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }

        // Levels 2 and 3 both use 1000. For any other level the field keeps its earlier value,
        // which is 0 on a fresh buff.
        switch (Level)
        {
            case 1:
                value = 20;
                break;
            case 2:
                value = 1000;

                break;
            case 3:
                value = 1000;

                break;

            default:
                break;
        }

        if (target is RangedWeapon)
        {
            (target as RangedWeapon).accuracyAdd -= value;
        }
        return true;
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        // Level 3 also makes every spawned damage object track its target.
        if (Level >= 3)
        {
            dmg.AddEffect(new EffectAutoTrack());
        }
    }
    public override void OnRemove()
    {
        base.OnRemove();
        if (target is RangedWeapon)
        {
            (target as RangedWeapon).accuracyAdd += value;
        }
    }
}
[System.Serializable]
public class WeaponBuffReboundBullet : WeaponBuff
{
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        // Gives the rebound effect the buff's Level directly.
        dmg.AddEffect(new EffectReboundBullet(Level));
    }
}

[System.Serializable]
public class WeaponBuffSlowDown : WeaponBuff
{
    public float duration;
    /// <summary>
    /// Defaults are a 5 second slow at level 1.
    /// </summary>
    public WeaponBuffSlowDown() : this(5f, 1) { }
    public WeaponBuffSlowDown(float duration, int level)
    {
        this.duration = duration;
        Level = level;
    }
    /// <summary>
    /// Slow ratio for each level: 0.25, 0.5 or 1.0.
    /// </summary>
    float GetRatio()
    {
        float ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 0.25f;
                break;
            case 2:
                ratio = 0.5f;

                break;
            case 3:
                ratio = 1.0f;

                break;

            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);

        // When no weapon is set, owner id 0 is passed instead of reading target.
        dmg.AddEffect(new EffectSlowDown(target == null ? 0 : target.ownerID, GetRatio(), duration));
    }
}
[System.Serializable]
public class WeaponBuffStunWhenHit : WeaponBuff
{
    public float duration;
    public float coolDown;
    /// <summary>
    /// Defaults are a 2 second stun, a cooldown of 3 and level 1.
    /// </summary>
    public WeaponBuffStunWhenHit() : this(2f, 3f, 1) { }
    public WeaponBuffStunWhenHit(float duration, float coolDown, int level)
    {
        this.duration = duration;
        this.coolDown = coolDown;
        Level = level;
    }
    /// <summary>
    /// Stun ratio for each level: 0.2, 0.35 or 0.45, the same table as the enchant buff.
    /// </summary>
    float GetRatio()
    {
        float ratio = 0;
        switch (Level)
        {
            case 1:
                ratio = 0.2f;
                break;
            case 2:
                ratio = 0.35f;
                break;
            case 3:
                ratio = 0.45f;
                break;

            default:
                break;
        }
        return ratio;
    }
    public override string GetInfo(string keyName)
    {
        return string.Format(LocalizationManager.GetTranslation(keyName + "_info"), GetRatio() * 100);
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);

        // Ratio, duration and cooldown all go into a new EffectStunWhen that fires on hit.
        dmg.AddEffect(new EffectStunWhen(GetRatio(), duration, coolDown, Effect.Timing.OnHit));
    }
}

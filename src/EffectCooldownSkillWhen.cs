/*
 * After damage, reduces the owning player's item cooldown by value.
 */
using Mirror;
using NorbeVex;
using UnityEngine;
using SimpleJSON;

public class EffectCooldownSkillWhen : Effect
{
    public PlayerObject creature;
    public float value;
    private Timing timing;

    /// <summary>
    /// The creature must be a PlayerObject; the explicit cast throws otherwise.
    /// </summary>
    public EffectCooldownSkillWhen(HumanoidObject creature, float value, Timing timing)
    {
        this.creature = (PlayerObject)creature;
        this.value = value;
        this.timing = timing;
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo dmgInfo)
    {
        base.OnDamageAfter(dmgSource, dmgTarget, dmgInfo);
        switch (timing)
        {
            // Only OnHit is handled; other timings leave the cooldown unchanged.
            case Timing.OnHit:
                creature.UpdateItemCd(value, false);
                break;
        }
    }
}

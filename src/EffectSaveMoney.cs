/*
 * Before damage lands, adds a BuffSaveMoney(1) to the target.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectSaveMoney : Effect
{
    public override void OnDamageBefore(DamageObject dmgSource, CreatureObject dmgTarget)
    {// 死亡不消耗金币
        dmgTarget.AddBuff(new BuffSaveMoney(1));
    }
}

/*
 * On activation, gives the caster a BuffPandaaKongfu and keeps that buff as skillBuff, so
 * DurationRatio follows it.
 */
using System.Collections;
using UnityEngine;

public class PandaaKongfuItem : SkillItem {
    public float addSpeed = 1;
    public float attackSpeedMutiply = 1f;
    public override void Active(HumanoidObject caster, Hashtable data = null) {
        base.Active(caster, data);
        // The interval shrinks as the multiplier grows: 2 gives 0.2 s.
        float time = 0.4f / attackSpeedMutiply;
        BuffPandaaKongfu buff = new BuffPandaaKongfu(addSpeed, activeDuration, time);
        caster.AddBuff(buff);
        skillBuff = caster.GetBuff<BuffPandaaKongfu>();
    }

}

/*
 * Restores the looter's shield on pickup, and its Info text always formats the value 1.
 */
using I2.Loc;
using UnityEngine;

public class HealShieldItem : ConsumableItem {
    public override string Info {
        get {
            return string.Format(
                LocalizationManager.GetTranslation("item_healShield_info"), 1);
        }
    }

    void Start() {
        infoTerm = null;
    }

    public override void OnLoot(HumanoidObject host) {
        base.OnLoot(host);
        new SkillHealShield(host).Cast();
    }
}

/*
 * Heals the looter by healValue. In heart mode, Info shows 2 when healValue is above 8 and 1
 * otherwise, instead of the raw value.
 */
using NorbeVex;
using UnityEngine;
using I2.Loc;

#pragma warning disable 618
public class HealItem : ConsumableItem {
    public float healValue;

    public override string Info {
        get {
            bool isHeartRate = GameManager.GetManager<LogicManager>().IsHeartMode();
            var param = healValue;
            if (isHeartRate) {
                param = healValue > 8 ? 2 : 1;
            }

            return string.Format(
                LocalizationManager.GetTranslation("item_healHp_info"), param);
        }
    }

    void Start() {
        infoTerm = null;
    }

    public override void OnLoot(HumanoidObject host) {
        base.OnLoot(host);
        new SkillHealHp(healValue, host).Cast();
    }
}

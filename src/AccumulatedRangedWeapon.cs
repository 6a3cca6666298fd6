/*
 * A ranged weapon whose shot grows with the charge level in the attack info. For a single Fire
 * call, range, shot speed, damage and force are raised by per-level amounts and lowered again
 * afterwards. Recoil is rebuilt from its Awake value each time. The damage object is picked per
 * level and scaled up in InitDamage.
 */
using UnityEngine;
/// <summary>
/// 蓄力武器
/// </summary>
public class AccumulatedRangedWeapon : RangedWeapon {

    [Header("蓄力武器属性")]
    public float addRangeEachLevel = 3;
    public float addSpeedEachLevel = 3;
    public float addDamageEachLevel = 3;
    public float addForceEachLevel = 3;
    public float addRecoilEachLevel = -3;
    public float addScaleEachLevel = 3;

    int accumulatedLevel;
    float initalRecoil;

    public GameObject[] damageEntitys;

    protected override void Awake() {
        base.Awake();
		initalRecoil = recoil;
    }

    protected override void AttackInside(AttackInfo info) {
        base.AttackInside(info);
        accumulatedLevel = info.accumulatedLevel;
        Networkrange = range + accumulatedLevel * addRangeEachLevel;
        shotSpeed += accumulatedLevel * addSpeedEachLevel;
        Networkdamage = damage + accumulatedLevel * addDamageEachLevel;
        force += accumulatedLevel * addForceEachLevel;
        // Recoil is recomputed from the value saved in Awake, so levels never pile up across
        // shots: with the default of -3, level 2 gives the initial recoil minus 6.
        recoil = initalRecoil + accumulatedLevel * addRecoilEachLevel;
        // Levels past the array end reuse the last entry: with 3 entries, level 5 picks index 2.
        // An empty array leaves the current damageEntity unchanged.
        if (accumulatedLevel < damageEntitys.Length) {
            damageEntity = damageEntitys[accumulatedLevel];
        } else if(damageEntitys.Length!=0) {
            damageEntity = damageEntitys[damageEntitys.Length-1];
        }
        Fire(info);
        Networkrange = range - accumulatedLevel * addRangeEachLevel;
        // Shot speed and force undo the exact amount added above, so the next shot starts from the
        // same base.
        shotSpeed -= accumulatedLevel * addSpeedEachLevel;
        Networkdamage = damage - accumulatedLevel * addDamageEachLevel;
        force -= accumulatedLevel * addForceEachLevel;
    }

    protected override void InitDamage(GameObject obj, AttackInfo info) {
        base.InitDamage(obj, info);
        // Scale becomes uniform, based on the x scale: x of 1 at level 2 with the default of 3
        // gives 7 on every axis.
        obj.transform.localScale = Vector3.one*(obj.transform.localScale.x + accumulatedLevel * addScaleEachLevel);
    }
}

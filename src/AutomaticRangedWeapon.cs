/*
 * A ranged weapon whose accuracy value rises with every shot, up to the inspector value. It starts
 * at zero and falls back toward zero each frame at accuracyHealRate per second. Example: increase
 * 2 and cap 6 gives 2, 4, 6, 6 for fast shots, then 0.6 s to recover.
 */
using UnityEngine;

/// <summary>
/// 自动武器
/// </summary>
public class AutomaticRangedWeapon : RangedWeapon {
	[Header("特殊属性")]
	public float accuracyIncrease = 2;//射击精度每次射击增加
	public float accuracyHealRate = 10;//射击精度每秒恢复速率

	float maxAccuracy;

    protected override void Awake() {
        base.Awake();
		maxAccuracy = accuracy;
        accuracy = 0;
    }

    public override void Update() {
        base.Update();
		accuracy = Mathf.Max(0, accuracy - Time.deltaTime * accuracyHealRate);
    }

    protected override void AttackInside(AttackInfo info) {
		base.AttackInside(info);
		Fire(info);
        accuracy += accuracyIncrease;
        if (accuracy > maxAccuracy) {
            accuracy = maxAccuracy;
        }
    }
}

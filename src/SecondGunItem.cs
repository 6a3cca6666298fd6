/*
 * Activation adds a SecondGunBuff, which applies only to LilyPlayerObject and does not stack.
 * Casting again calls Merge and resets its timer. When cast, the buff equips weapon slot 1 as the
 * second weapon if there are at least two weapons. With a nonzero distance, it tracks how far the
 * target moves and drops a flame damage object each time that total passes the distance. Removing
 * the buff resets the second weapon.
 */
using System.Collections;
using Mirror;
using UnityEngine;
 
#pragma warning disable 618
public class SecondGunItem : SkillItem {
	public float distance;

	public override void Active(HumanoidObject caster, Hashtable data = null) {
		base.Active(caster,data);
		
		//增加特殊buff
		SecondGunBuff secondGunBuff = new SecondGunBuff(activeDuration, distance);
		caster.AddBuff(secondGunBuff);
		skillBuff = caster.GetBuff<SecondGunBuff>();
	}
}

public class SecondGunBuff : Buff {
	private Vector3 lastPos;
	private float currentDis;
	private float distance;
	public SecondGunBuff(float duration, float distance) {
		isUnique = true;//第二把枪不能叠
		this.duration = duration;
		this.distance = distance;
	}

	public override void Merge(Buff sameBuff) {
		// Sets durationTimer back to zero instead of adding another copy.
		durationTimer = 0;
	}

	protected override bool IsBuffValid(CreatureObject target) {
		if (!(target is LilyPlayerObject)) {
			return false;
		}

		return base.IsBuffValid(target);
	}

	public override bool OnCast(CreatureObject target) {
		if (!base.OnCast(target)) {
			return false;
		}
		//启用第二武器
		var p = target as LilyPlayerObject;
		// With fewer than two weapons no second weapon is set, but the cast still succeeds.
		if (p.weaponList != null && p.weaponList.Count >= 2) {
			p.SetupSecondWeapon(p.weaponList[1]);
		}

		lastPos = target.Center.position;
		return true;
	}

	public override void Update(float time) {
		base.Update(time);
		
		
		if (distance != 0) {//自定义距离了  距离设置为0表示不用自定义范围
			if (target != null) {
				// Example: distance 3 and 1.2 moved per update gives a flame on the third update
				// (3.6 > 3). The total then resets to 0 and the extra 0.6 is dropped.
				currentDis += Vector3.Magnitude(lastPos - target.Center.position);
				if (currentDis > distance) {//发动自定义子弹
					var flame = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFlamePoolPlayer);
					var damageObj = flame.GetComponent<DamageObject>();
					damageObj.Init(target.ID, target.Faction, 10, 0, 0, 2);
					flame.transform.position = lastPos;
					NetworkServer.Spawn(flame);
					currentDis = 0;
				}

				lastPos = target.Center.position;
			}
		}
		
	}

	public override void OnRemoveInside() {
		base.OnRemoveInside();
		(target as LilyPlayerObject).ResetSecondWeapon();
	}
}

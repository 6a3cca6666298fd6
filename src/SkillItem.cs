/*
 * A charge-based skill item. timer holds cd seconds per charge, up to cd × countMax, and starts
 * full. CanUse needs one full cd; Active spends one and plays the sound on clients. Example: cd 5
 * and countMax 2 start at 10, which allows two uses before reaching 0.
 */
using System.Collections;
using Mirror;
using NorbeVex;
using UnityEngine;

#pragma warning disable 618
public class SkillItem : Item {
	public int countMax = 1;
	public float activeDuration;
	public float cd;
	[HideInInspector]
	public float timer;

	protected Buff skillBuff;

	public float DurationRatio {
		get {
			if (skillBuff != null) {
				return skillBuff.DurationRatio;
			}

			return 0;
		}
	}

	protected virtual void Awake() {
		timer = cd * countMax;
	}

	/// <summary>
	/// 改动cd
	/// </summary>
	/// <param name="factor">增加的cd</param>
	/// <param name="isRatio">传入的参数是否是比例cd</param>
	public void UpdateCD(float factor, bool isRatio = false) {
		// A full timer ignores changes, and results are capped at the maximum.
		if (timer >= cd * countMax) {
			return;
		}

		// With ratio, factor is a share of cd: cd 5 with 0.2 adds 1 second.
		timer += (isRatio ? cd : 1) * factor;
		if (timer > cd * countMax) {
			timer = cd * countMax;
		}
	}

	public virtual bool CanUse() {
		return timer >= cd;
	}

	public virtual void Active(HumanoidObject caster, Hashtable data = null) {
		timer -= cd;
		RpcActive();
	}

	[ClientRpc]
	private void RpcActive() {
		var sn = GetComponent<SoundMod>();
		if (sn != null) {
			sn.Play();
		}
	}
}

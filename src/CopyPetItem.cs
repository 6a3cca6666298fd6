/*
 * When activated on the server, adds a BuffCopyPet for activeDuration to the caster. Each client
 * shows an effect two units above the caster.
 */
using System.Collections;
using Mirror;
using UnityEngine;

#pragma warning disable 618
public class CopyPetItem : SkillItem {
	public GameObject fxPrefab;
	GameObject fx;

	public override void Active(HumanoidObject caster, Hashtable data = null) {
		base.Active(caster, data);
		RpcActive(caster.gameObject);
		caster.AddBuff(new BuffCopyPet(activeDuration));
	}

	[ClientRpc]
	private void RpcActive(GameObject caster) {
		// One effect instance per item is created once and reused.
		if (fx == null) {
			fx = Instantiate(fxPrefab);
		}

		// Turning it off and on again restarts an effect that is already active.
		fx.SetActive(false);
		fx.SetActive(true);
		fx.transform.parent = caster.transform;
		fx.transform.localPosition = new Vector3(0, 2, 0);
	}
}

/*
 * Summons a pet near the caster on the server. Any living pet from the last summon is killed
 * first, the new pet is spawned over the network and given the caster as master, and a pooled
 * particle plays on each client.
 */
using System.Collections;
using Mirror;
using NorbeVex;
using UnityEngine;
using UnityEngine.Tilemaps;
 
#pragma warning disable 618
public class PetSummonItem : SkillItem {
	public GameObject petPrefab;
	public GameObject summonParticle;

	public GameObject lastPet;
	
	public override void Active(HumanoidObject caster, Hashtable data = null) {
		base.Active(caster,data);
		var pos = caster.transform.position;
		var tile = GameObject.FindGameObjectWithTag("Terrain").GetComponentInChildren<Tilemap>();
		// Up to 10 random points within ±1 unit of the caster are tried. The first point over a
		// tile of the Terrain tilemap is used; if none are, the caster's own position is used.
		for (int i = 0; i < 10; i++) {
			var newPos = caster.transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
			if (tile.HasTile(tile.WorldToCell(newPos))) {
				pos = newPos;
				break;
			}
		}
		
		//召唤的时候将宠物消失
		if (lastPet != null && lastPet.GetComponent<CreatureObject>().isAlive ) {
			lastPet.GetComponent<CreatureObject>().TryDead(false);
		}
		lastPet = Instantiate(petPrefab);
		lastPet.transform.position = pos;
		// The master is set only after the pet has been spawned on the network.
		NetworkServer.Spawn(lastPet);
		lastPet.GetComponent<PetObjectAddon>().SetMaster(caster);
		RpcActive(pos);
	}

	[ClientRpc]
	void RpcActive(Vector3 pos) {
		var particle = PoolManager.SharedInstance.GetEntity(summonParticle,1);
		// If the pool returns nothing, no particle is shown.
		if (particle != null) {
			particle.transform.position = pos;
		}
	}
}

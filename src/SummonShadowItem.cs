/*
 * Spawns count networked pets near the caster on the server, each given the skill's ID and
 * duration and bound to the caster as master, then has every client play two pooled particle
 * effects where each pet appears.
 */
using System;
using System.Collections;
using Mirror;
using UnityEngine;
using UnityEngine.Tilemaps;

public class SummonShadowItem : SkillItem {
	public int count = 1;
	public GameObject petPrefab;
	public GameObject summonParticle;
	public GameObject summonParticle2;

	protected void Start()
	{
		Destroy(Instantiate(petPrefab));
	}

	public override void Active(HumanoidObject caster, Hashtable data = null) {
		base.Active(caster, data);
		// data must hold a boxed int under "ID"; null data or a missing key throws here.
		int id = (int)data["ID"];
		for (int i = 0; i < count; i++) {
			Summon(caster, id);
		}
	}
	
	
	public void Summon(HumanoidObject caster,int id) {
		var spawnPos = caster.transform.position;
		var terrainTilemap = GameObject.FindGameObjectWithTag("Terrain").GetComponentInChildren<Tilemap> ();
		// Tries up to 10 random offsets within one unit on x and y; the first on a terrain tile
		// wins, otherwise the pet appears on the caster.
		for (int i = 0; i < 10; i++) {
			var tryPos = caster.transform.position + new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f), 0);
			if (terrainTilemap.HasTile (terrainTilemap.WorldToCell (tryPos))) {
				spawnPos = tryPos;
				break;
			}
		}
		var summonBee = Instantiate(petPrefab);
		summonBee.transform.position = spawnPos;
		NetworkServer.Spawn (summonBee);

		var refcomp = summonBee.GetComponent<TokoroaReflectionObject> ();
		refcomp.Init (id);
		refcomp.duration = activeDuration;
		
		summonBee.GetComponent<PetObjectAddon>().SetMaster(caster);
		
		// Sent once per pet, so count 3 plays three effect pairs.
		RpcSummon (spawnPos);
	}
	
	[ClientRpc]
	void RpcSummon(Vector3 summonPos)
	{
		var effect = PoolManager.SharedInstance.GetEntity(summonParticle, 1);
		if (effect != null) {
			effect.transform.position = summonPos;
		}
		// GetEntity can return null, so each placement is guarded; the second effect sits 0.3
		// units higher.
		effect = PoolManager.SharedInstance.GetEntity(summonParticle2, 1);
		if (effect != null) {
			effect.transform.position = summonPos + Vector3.up * 0.3f;
		}
	}
}

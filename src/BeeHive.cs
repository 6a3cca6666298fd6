/*
 * A breakable hive that, once broken, waits 0.1 seconds and then spawns a random number of neutral
 * bee bullets from the pool. It passes them to a pooled BeeAudio, which tracks them as a group. It
 * offers itself as an aim target only while a living non-player creature on the Enemy or Neutral
 * layer is within 2.5 units.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class BeeHive : BreakableObject, IAimable
{
	public GameObject bee;
	public Vector2Int countRange;
	public GameObject audioGo;

	public bool CanAim
	{
		get
		{
			foreach (var col in Physics2D.OverlapCircleAll(transform.position, 2.5f,
				1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Neutral")))
			{
				var creature = col.GetComponentInParent<CreatureObject>();
				if (creature != null && creature.isAlive && creature.Faction != Faction.Player)
					return true;
			}
			return false;
		}
	}
	public Vector3 AimPos => transform.position + Vector3.up * 0.6f;
	public float AimPriority => 0f;
	public override void Breaking(Vector2 force)
	{
		base.Breaking(force);
		GlobalFunction.StartCoroutine(SpawnBee(), false);
	}

	private IEnumerator SpawnBee()
	{
		yield return new WaitForSeconds(0.1f);
		var dmgs = new List<DamageObject>();

		// The integer Random.Range excludes its upper bound, so a countRange of (3, 6) yields 3 to
		// 5 bees.
		var count = Random.Range(countRange.x, countRange.y);
		for (var i = 0; i < count; i++)
		{
			var newBee = PoolManager.SharedInstance.GetEntity(bee, 1);
			newBee.transform.position =
				transform.position + Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector3.right;
			var bullet = newBee.GetComponent<Bullet>();
			bullet.Init(Random.Range(int.MinValue, int.MaxValue), Faction.Neutral, null, 0, 0, 2);
			NetworkServer.Spawn(newBee);
			dmgs.Add(bullet);
		}

		PoolManager.SharedInstance.GetEntity(audioGo, 1).GetComponent<BeeAudio>().Setup(dmgs);
	}
}

/*
 * Drives a creature that has a soil trail following it and no shadow until a hit leaves it alive
 * below 4 HP, when it turns runaway once. The drop_hat animation stuns it; that animation's Spine
 * event spawns the hat on clients, hides the trail, shows the shadow and changes move speed, and
 * after the animation ends the stun lifts and the behavior gets isRunaway.
 */
using System.Collections;
using Mirror;
using Spine;
using UnityEngine;

public class CherryTomatoObject : CreatureObject
{
	public GameObject hat;

	public GameObject soilPrefab;

	private GameObject trail;

	protected bool isRunaway;

	public override void Init(int? id = null)
	{
		base.Init(id);
		RpcInitTrail();
		isRunaway = false;
		canRepel = false;
		idleAnimation = "idle";
		moveAnimation = "run";
		shadow.gameObject.SetActive(false);
	}

	[ClientRpc]
	private void RpcInitTrail()
	{
		// Created once and then reused, so later Init calls only re-enable it.
		if (trail == null)
		{
			trail = Object.Instantiate(soilPrefab, base.transform.position, Quaternion.identity);
			trail.AddComponent<FollowTarget>().SetTarget(base.transform);
		}
		trail.SetActive(true);
	}

	protected override void Hurt(DamageInfo damageInfo)
	{
		base.Hurt(damageInfo);
		// isRunaway makes this fire once: hits taking HP from 5 to 3, then from 3 to 1, trigger
		// only on the first.
		if (isAlive && !isRunaway && CurrentHp < 4f)
		{
			isRunaway = true;
			canRepel = true;
			idleAnimation = (moveAnimation = "run_away");
			StartCoroutine(DropHat());
		}
	}

	private IEnumerator DropHat()
	{
		Stun("DropHat");
		TrackEntry trackEntry = PlayAnimation(0, "drop_hat", loop: false, reset: false);
		yield return new WaitForSeconds(trackEntry.Animation.Duration);
		HealStun("DropHat");
		behavior.SetVariableValue("isRunaway", isRunaway);
	}

	protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
	{
		base.OnSpineEvent(trackEntry, e);
		if (e.Data.Name == "drop_hat")
		{
			RpcDropHat();
			ChangeMoveSpeed(30f);
		}
	}

	[ClientRpc]
	private void RpcDropHat()
	{
		GameObject obj = Object.Instantiate(hat);
		obj.transform.position = base.transform.position;
		Vector3 direction = base.transform.rotation * new Vector3(1f, 0f, 0f);
		obj.GetComponent<DropObject>().SetDirection(direction, GetComponent<Renderer>().sortingOrder);
		trail.SetActive(false);
		shadow.gameObject.SetActive(true);
	}
}

/*
 * A pet sold as an item: its follow behaviour is blocked under the NotHaveMaster key until a
 * player loots it and adopts it.
 */
using UnityEngine;
using Mirror;

using NorbeVex;

public class PetItem : Item
{
	void Awake()
	{
		GetComponent<PetObjectFollowAddon>().DisableBehavior("NotHaveMaster");
	}

	public override void OnLoot(HumanoidObject host)
	{
        var player = host as PlayerObject;

        base.OnLoot(host);
        player.AddPet(gameObject);

		GetComponent<PetObjectFollowAddon>().EnableBehavior("NotHaveMaster");
	}
}

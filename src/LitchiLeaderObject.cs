/*
 * Places a pooled fire trap at the creature's center with its duration set to 8. The trap is
 * initialised with this creature's ID and faction before spawning.
 */
using Mirror;
using UnityEngine;

public class LitchiLeaderObject : LitchiObject
{
    public GameObject firePrefab;

    public void DropFire()
    {
        GameObject fire = PoolManager.SharedInstance.GetEntity(firePrefab);

        var fireComp = fire.GetComponent<TrapFire>();
        fireComp.Init(ID, Faction, null, 0, 0, 2);
        fireComp.duration = 8;

        fire.transform.position = Center.position;
        NetworkServer.Spawn(fire);
    }
}

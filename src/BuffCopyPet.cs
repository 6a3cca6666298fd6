/*
 * For a hunter player, creates a copy of each of the player's pets near the player, and puts the
 * copies back when the buff ends. OnCast shows a spawn FX right away and starts a coroutine per
 * pet. After 0.2 seconds the coroutine takes the pet prefab from the pool, spawns it on the
 * network, and ties it to the player. The isCast flag and petList connect the coroutines to
 * OnRemoveInside.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using NorbeVex;
using UnityEngine;


public class BuffCopyPet : Buff
{
    private bool isCast;
    private List<GameObject> petList = new List<GameObject>();
    public BuffCopyPet(float duration)
    {
        this.duration = duration;
        ID = Random.Range(1, 9999999);
    }
    protected override bool IsBuffValid(CreatureObject target)
    {
        if (!(target is HunterPlayerObject))
        {
            return false;
        }
        
        return base.IsBuffValid(target);
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        isCast = true;
        foreach (var fo in (target as PlayerObject).petList)
        {
            // The integer overloads of Random.Range give an angle from 0 to 359 degrees around Z
            // and a distance of 2 or 3 units, in the XY plane.
            Vector3 pos = target.transform.position +
                          Quaternion.Euler(0, 0, Random.Range(0, 360)) * Vector3.right *
                          Random.Range(2, 4);
            ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXCopyPetShow, pos, Quaternion.identity);
            // The coroutine runs on the target, so it stops with it.
            target.StartCoroutine(WaitForSpawn(fo.key, pos));
        }

        return true;
    }

    private IEnumerator WaitForSpawn(string key, Vector3 pos)
    {
        yield return new WaitForSeconds(0.2f);
        // If the buff was removed during the 0.2 seconds, the copy is not spawned and is left out
        // of petList.
        if (!isCast)
        {
            yield break;
        }
        DataManager dataManager = GameManager.GetManager<DataManager>();
        GameObject o = PoolManager.SharedInstance.TakeOutEntity(dataManager.GetPrefabByKey(key), 1, false);
        o.transform.position = pos;
        NetworkServer.Spawn(o);
        CreatureObject creatureObject = o.GetComponent<CreatureObject>();
        // The copy's damage multiplier is reset to 1 before Init, and SetCopy marks it as a copy.
        creatureObject.DamageMultiple = 1;
        creatureObject.Init();
        PetObjectFollowAddon petObject = o.GetComponent<PetObjectFollowAddon>();
        petObject.SetMaster(target);
        petObject.SetCopy();
        petList.Add(o);
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        isCast = false;
        foreach (var go in petList)
        {
            // Entries whose objects were destroyed compare equal to null under Unity's rules and
            // are skipped; the list is cleared afterwards in either case.
            if (go != null)
            {
                go.GetComponent<PetObjectFollowAddon>().PutBack();
                ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXCopyPetHide, go.transform.position, Quaternion.identity);
            }
        }
        petList.Clear();
    }

}

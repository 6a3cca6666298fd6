/*
 * Spawns a pooled seed bomb at a random offset from the creature, with x within ±0.7 and y from 0
 * to 0.8. The bomb gets a random delay between 0 and 2 and is fired along the direction from
 * Center to its position.
 */
using System;
using BehaviorDesigner.Runtime;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using NorbeVex;
using Mirror;
using Random = UnityEngine.Random;

public class PomegranateLeaderObject : PomegranateObject
{
    public void SpawnSeed()
    {
        var s = PoolManager.SharedInstance.GetEntity(seed);
        Vector3 pos = new Vector3(Random.Range(-0.7f, 0.7f), Random.Range(0, 0.8f), 0) + transform.position;
        s.transform.position = pos;
        var dbComp = s.GetComponent<DropBomb>();
        dbComp.delay = Random.Range(0, 2f);
        dbComp.Fire(pos - Center.position);

        NetworkServer.Spawn(s);
    }
}

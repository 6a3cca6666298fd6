/*
 * Spawns one enemy of the set type at this object's position and spawns a new one once the last is
 * gone or inactive. Each spawn is tagged as a minion of the assigned leader. The loop starts only
 * when a server is active. The object also gives aimers a fixed point half a unit above its pivot.
 */
using NorbeVex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class CherryTomatoLeaderTree : MonoBehaviour, IAimable
{
    public float coolDown = 10f;

    public EnemyType type;

    private GameObject existEnemy;
    private CherryTomatoLeaderObject leader;

    public float AimPriority => 0f;

    public bool CanAim => true;

    public Vector3 AimPos => transform.position + Vector3.up * 0.5f;

    public void SetLeader(CherryTomatoLeaderObject leader)
    {
        this.leader = leader;
    }

    private void Start()
    {
        if (!NetworkServer.active)
            return;

        StartCoroutine(SpawnCoroutine());
    }

    private IEnumerator SpawnCoroutine()
    {
        // The first spawn comes after a third of the cooldown, for example 10 / 3 ≈ 3.33 s with
        // the default.
        yield return new WaitForSeconds(coolDown / 3f);

        while (true)
        {
            // While the last spawn still exists and is active, this checks again next frame
            // instead of spawning another.
            if (existEnemy != null && existEnemy.activeInHierarchy)
            {
                yield return null;
                continue;
            }

            existEnemy = EnemySpawn.CreateEnemy(type, transform.position);
            if (existEnemy != null)
            {
                existEnemy.transform.position = transform.position;
                ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXSmokeM, transform.position, Quaternion.identity);
                // The minion gets whatever leader SetLeader last stored.
                existEnemy.AddComponent<SummonMinion>().SetMaster(leader);
            }

            // The full cooldown is waited after every spawn attempt, including one where
            // CreateEnemy returned null.
            yield return new WaitForSeconds(coolDown);
        }
    }
}

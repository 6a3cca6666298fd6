/*
 * An egg that hatches on the server after spawnTime seconds. It summons tiny spiders around
 * itself, binds them to the boss set by SetBoss, and then breaks. Breaking it earlier stops the
 * wait, so it never hatches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class SpiderEgg : BreakableObject
{
    public float spawnTime = 10;
    public EnemyType tinySpider;
    private BossSpiderObject boss;

    public void SetBoss(BossSpiderObject boss)
    {
        this.boss = boss;
    }

    public override void Breaking(Vector2 force)
    {
        base.Breaking(force);
        StopAllCoroutines();
    }

    void OnEnable()
    {
        if (!NetworkServer.active)
        {
            return;
        }

        StartCoroutine(PrepairSpawn());
    }

    IEnumerator PrepairSpawn()
    {
        yield return new WaitForSeconds(spawnTime);

        SpawnSpider();

        Breaking(Vector2.zero);
    }

    public void SpawnSpider()
    {
        // The integer Random.Range excludes its maximum, so 4 to 6 spiders hatch.
        int count = UnityEngine.Random.Range(4,7);

        for (int i = 0; i < count; i++)
        {
            // Each spider lands at a random offset of up to one unit on each axis.
            Vector3 target = transform.position + new Vector3(UnityEngine.Random.Range(-1f,1f), UnityEngine.Random.Range(-1f,1f));   //find monster place
            var enemy = EnemySpawn.CreateEnemy(tinySpider, target, true, true);
            if (enemy != null)
            {
                enemy.transform.position = target;
                enemy.AddComponent<SummonMinion>().SetMaster(boss);
            }
        }
    }
}

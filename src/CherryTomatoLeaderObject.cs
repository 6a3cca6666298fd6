/*
 * A leader that summons tree minions while it walks. While it is not running away, it adds up the
 * time it spends moving. Each time that total passes a threshold, it summons a random tree prefab
 * at its center and shows a smoke effect. Live trees are capped at seven. The threshold alternates
 * between two values, so summons come in pairs. After its death effect finishes, it breaks every
 * tree that is still active.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using System.Collections;
using NorbeVex;
using DG.Tweening;
using Random = UnityEngine.Random;
using Mirror;
using System.Collections.Generic;
using Event = Spine.Event;
using TrackEntry = Spine.TrackEntry;

public class CherryTomatoLeaderObject : CherryTomatoObject, ISummonControl
{
    public GameObject[] treePrefabs;

    float spawnLength = 5;
    float length;

    List<GameObject> trees = new List<GameObject>();

    protected override void Awake()
    {
        base.Awake();

        EnemySpawn.PreloadEnemy(EnemyType.Ahpple);
        EnemySpawn.PreloadEnemy(EnemyType.BlueBerry);
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();

        if (isRunaway)
        {
            return;
        }

        if (velocity != Vector3.zero)
        {
            // Only moving time counts, so standing still pauses the countdown.
            length += Time.deltaTime;
        }

        if (length > spawnLength)
        {
            length = 0;

            // Destroyed or deactivated trees are pruned before summoning so that they no longer
            // count toward the cap.
            for (int i = trees.Count - 1; i >= 0; i--)
            {
                if (trees[i] == null || !trees[i].activeInHierarchy)
                {
                    trees.RemoveAt(i);
                }
            }

            SummonMinion();
            // Alternates the threshold: 5 becomes 5.5 - 5 = 0.5, then 5.5 - 0.5 = 5. Two trees
            // therefore appear about half a second of movement apart, then five seconds pass
            // before the next pair.
            spawnLength = 5.5f - spawnLength;
        }
    }

    protected override IEnumerator ShowDeadFX(bool isKilled)
    {
        // Trees are broken only after the base death effect has fully played.
        yield return StartCoroutine(base.ShowDeadFX(isKilled));

        for (int i = trees.Count - 1; i >= 0; i--)
        {
            if (trees[i] == null || !trees[i].activeInHierarchy)
            {
                trees.RemoveAt(i);
            }
            else
            {
                trees[i].GetComponent<BreakableObject>().Breaking(Vector2.zero);
            }
        }
    }

    public bool IsSummonMAX()
    {
        // Counts list entries, which are pruned only on a spawn tick and at death. A tree
        // destroyed in between still holds a slot until the next prune.
        return trees.Count >= 7;
    }

    public void SummonMinion()
    {
        if (IsSummonMAX()) return;

        // The int overload of Random.Range excludes its upper bound, so any prefab index can be
        // picked.
        GameObject newTree = Instantiate(treePrefabs[Random.Range(0, treePrefabs.Length)], Center.position, Quaternion.identity);
        NetworkServer.Spawn(newTree);
        newTree.GetComponent<CherryTomatoLeaderTree>().SetLeader(this);

        trees.Add(newTree);

        ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXSmokeL, Center.position, Quaternion.identity);
    }

    void ISummonControl.OnMinionDead()
    {

    }
}

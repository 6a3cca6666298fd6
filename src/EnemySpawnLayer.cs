/*
 * Groups spawn markers under one object and starts either all of them or a random subset,
 * staggering waves after the first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemySpawnLayer : MonoBehaviour
{
    public void Preload()
    {
        // The layer is activated first because GetComponentsInChildren skips inactive objects by
        // default.
        gameObject.SetActive(true);
        var spawns = GetComponentsInChildren<EnemySpawn>();
        foreach (var spawn in spawns)
        {
            spawn.gameObject.SetActive(true);
            spawn.Preload();
        }
    }

    /// <summary>
    /// Each marker's Spawn runs as its own coroutine on this layer and is not awaited. Later waves
    /// stagger starts by 0 to 0.4 seconds and then wait 0.8 seconds more.
    /// </summary>
    public IEnumerator StartSpawn(bool isFirst = false, bool loadHpBar = true)
    {
        gameObject.SetActive(true);
        var spawns = GetComponentsInChildren<EnemySpawn>();
        if (spawns.Length == 0)
        {
            yield break;
        }
        for (int i = 0; i < spawns.Length; ++i)
        {
            StartCoroutine(spawns[i].Spawn(isFirst, loadHpBar));
            if (!isFirst)
                yield return new WaitForSeconds(Random.Range(0f, 0.4f));
        }
        if (!isFirst)
            yield return new WaitForSeconds(0.8f);
    }

    public IEnumerator RandomSpawn(int count, bool isFirst)
    {
        gameObject.SetActive(true);
        var spawns = GetComponentsInChildren<EnemySpawn>();
        if (spawns.Length == 0)
        {
            yield break;
        }

        // Picks min(count, markers) distinct markers by redrawing on repeats; a count of 3 with 2
        // markers spawns both.
        var finalCount = Mathf.Min(count, spawns.Length);
        List<EnemySpawn> hadList = new List<EnemySpawn>();
        for (int i = 0; i < finalCount; ++i)
        {
            int index = Random.Range(0, spawns.Length);
            while (hadList.Contains(spawns[index]))
            {
                index = Random.Range(0, spawns.Length);
            }
            hadList.Add(spawns[index]);
            StartCoroutine(spawns[index].Spawn(isFirst));
            if (!isFirst)
                yield return new WaitForSeconds(Random.Range(0f, 0.4f));
        }
        if (!isFirst)
            yield return new WaitForSeconds(0.8f);
    }
}

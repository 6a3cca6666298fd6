/*
 * A summoner creature that spawns random minions from summonList on the "summon_tiny_star" event,
 * up to summonMAX minions at once. Each minion gets a SummonMinion component pointing back here,
 * and OnMinionDead lowers the count so more can be summoned. The damage collider starts off at
 * init and is switched off again before the death effect. Every toggle goes through a client RPC.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using Spine;
using Mirror;

public class StarfruitObject : CreatureObject, ISummonControl
{
    public EnemyType[] summonList;
    public int summonMAX = 7;
    public GameObject colliderArea;
    private int summonCount = 0;

    protected override void Awake()
    {
        base.Awake();
        foreach (var enemyData in summonList)
        {
            // Every listed enemy type is preloaded when the object wakes.
            EnemySpawn.PreloadEnemy(enemyData);
        }
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        ActiveDamage(false);
    }

    protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "summon_tiny_star")
        {
            SummonMinion();
        }
    }

    public void ActiveDamage(bool value)
    {
        RpcActiveDamage(value);
    }

    [ClientRpc]
    void RpcActiveDamage(bool value)
    {
        colliderArea.SetActive(value);
    }

    protected override IEnumerator ShowDeadFX(bool isKilled)
    {
        ActiveDamage(false);
        yield return StartCoroutine(base.ShowDeadFX(isKilled));
    }

    public bool IsSummonMAX()
    {
        return summonCount >= summonMAX;
    }

    public void SummonMinion()
    {
        if (IsSummonMAX()) return;

        var i = Random.Range(0, summonList.Length);
        var enemyType = summonList[i];
        // Minions appear within one unit on x and y, so the offset falls anywhere from (-1,-1) to
        // (1,1).
        var pos = transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
        var minion = EnemySpawn.CreateEnemy(enemyType, pos);
        if (minion != null)
        {
            minion.transform.position = pos;
            minion.AddComponent<SummonMinion>().SetMaster(this);
            // The count rises only when CreateEnemy returned an object.
            summonCount++;
        }
    }

    public void OnMinionDead()
    {
        summonCount--;
    }
}

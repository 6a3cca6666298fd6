using System;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using Behavior = BehaviorDesigner.Runtime.BehaviorTree;

/// <summary>
/// Spawns kid enemies when hurt, at most one per second and up to four alive at once. Each kid is
/// pushed along the direction of the hit's force. The leader shrinks as its health falls. It keeps
/// its kid list current through a global creature-death listener, added in Awake and removed in
/// OnDestroy.
/// </summary>
public class DragonFruitLeaderObject : DragonfruitObject, ISummonControl
{
    public EnemyType dragonFruitKid;
    float lastTime;

    List<CreatureObject> minionList;

    protected override void Awake()
    {
        base.Awake();

        minionList = new List<CreatureObject>();

        NorbeVex.EventDispatcher.Instance.AddListener<CreatureDeadEvent>(OnCreatureDead);
        EnemySpawn.PreloadEnemy(EnemyType.DragonFruitKid);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        NorbeVex.EventDispatcher.Instance.RemoveListener<CreatureDeadEvent>(OnCreatureDead);
    }

    protected override void Hurt(DamageInfo damageInfo)
    {
        base.Hurt(damageInfo);

        // The scale is (hp fraction + 0.3) × 1.5, so full health gives 1.3 × 1.5 = 1.95.
        transform.localScale = (CurrentHp / HpMax + 0.3f) * Vector3.one * 1.5f;
        // Counter-scales the dmg child so its effective size stays at 1.42: at a body scale of
        // 1.95 it gets about 0.728.
        dmg.transform.localScale = 1.42f / transform.localScale.x * Vector3.one;

        // lastTime starts at 0, so the first hit after the first second can spawn a kid.
        if (lastTime + 1 < Time.time && minionList.Count < 4)
        {
            lastTime = Time.time;

            // CreateEnemy may return null, and then no kid is counted and the one-second wait
            // still restarts.
            GameObject minion = EnemySpawn.CreateEnemy(dragonFruitKid, damageInfo.position);

            if (minion != null)
            {
                var comp = minion.GetComponent<CreatureObject>();
                ClientManager.Instance.AddForce(comp, damageInfo.forceVector.normalized * 50);

                minion.AddComponent<SummonMinion>().SetMaster(this);
                minionList.Add(comp);
            }
        }
    }

    void OnCreatureDead(CreatureDeadEvent e)
    {
        // The listener receives the death of every creature, so only deaths of this leader's own
        // kids are removed.
        if (minionList.Contains(e.creature))
        {
            minionList.Remove(e.creature);
        }
    }

    bool ISummonControl.IsSummonMAX()
    {
        return false;
    }

    void ISummonControl.SummonMinion()
    {

    }

    void ISummonControl.OnMinionDead()
    {

    }
}

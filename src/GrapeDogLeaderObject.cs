/*
 * An enemy that is immune to poison. When hurt, it leaves a pooled poison damage object at the hit
 * position, at most once every half second, tagged with its own ID and faction.
 */
using Mirror;
using UnityEngine;

public class GrapeDogLeaderObject : CreatureObject
{
    public GameObject poisonPrefab;

    float lastTime;

    public override void Init(int? id = null)
    {
        base.Init(id);
        AddBuff(new BuffImmunePoison());
    }

    protected override void Hurt(DamageInfo damageInfo)
    {
        base.Hurt(damageInfo);

        // lastTime starts at 0, so any hit after the first half second of game time drops poison.
        if (lastTime + 0.5f < Time.time)
        {
            lastTime = Time.time;

            GameObject poison = PoolManager.SharedInstance.GetEntity(poisonPrefab);
            poison.transform.position = damageInfo.position;
            poison.transform.rotation = Quaternion.identity;
            NetworkServer.Spawn(poison);

            poison.GetComponent<DamageObject>().Init(ID, Faction, null, 0, 0, 2);
        }
    }
}

/*
 * A creature that, when it dies, spawns three to five minions of the configured type at its
 * position and tweens each one outward. Its damage collider is toggled on clients and switched off
 * on Init and when the death effect starts.
 */
using System.Collections;
using DG.Tweening;
using Mirror;
using NorbeVex;
using UnityEngine;

public class OrangeGansterObject : CreatureObject
{
    public Collider2D DamageCollider;

    public EnemyType minion;

    protected override void Awake()
    {
        base.Awake();
        // Preloads OrangeBrother whatever the minion field is set to.
        EnemySpawn.PreloadEnemy(EnemyType.OrangeBrother);
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        this.ActiveDamage(false);
    }

    public void ActiveDamage(bool value)
    {
        this.RpcActiveDamage(value);
    }

    [ClientRpc]
    private void RpcActiveDamage(bool value)
    {
        this.DamageCollider.gameObject.SetActive(value);
    }

    protected override IEnumerator ShowDeadFX(bool isKilled)
    {
        this.ActiveDamage(false);
        yield return  this.StartCoroutine(base.ShowDeadFX(isKilled));
    }

    protected override void AfterDead(bool isKilled)
    {
        // ToArray iterates over a copy, so AfterKilled can change buffList without breaking the
        // loop.
        foreach (var bf in this.buffList.ToArray())
        {
            bf.AfterKilled();
        }
        
        // The integer Random.Range excludes its upper bound, so count is 3, 4 or 5.
        var count = Random.Range(3, 6);
        for (int i = 0; i < count; i++)
        {
            var targetPos = GlobalFunction.GetRandomOffset(1, 3) + this.transform.position;
            // Each minion spawns at this creature's position and is then moved over 0.5 seconds to
            // a point offset by GetRandomOffset(1, 3).
            var go = EnemySpawn.CreateEnemy(this.minion, this.transform.position, false, true, null);
            if (go != null)
            {
                go.GetComponent<CreatureObject>().body2D.DOMove(targetPos, 0.5f);
            }
        }

        EventDispatcher.Instance.Raise(new CreatureDeadEvent(this, isKilled));
    }
}

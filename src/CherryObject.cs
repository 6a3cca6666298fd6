/*
 * Creature whose attack sets off a chain of pooled AOE explosions stepping along a direction, then
 * fires its bullet emitter where the chain stops. AttackCoroutine runs this sequence, and the
 * ClientRpc methods replay the effects on clients.
 */
using System.Collections;
using Mirror;
using UnityEngine;
using Spine;

public class CherryObject : CreatureObject
{
    public GameObject boomPrefab;
    public BulletEmitter emitter;

    public float boomRadius = 2;

    public float attackMoveRate = 2;
    public float attackMoveInterval = 0.2f;

    public override void Init(int? id = default)
    {
        base.Init(id);
        emitter.Init(ID, Faction);
    }

    public IEnumerator AttackCoroutine(Vector2 pos, Vector2 dir)
    {
        for(int i = 0; true; i++)
        {
            RpcAttackFX(pos);
            var t = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyAOEExplosion);
            t.transform.position = pos;
            var boom = t.GetComponent<AOEExplosion>();
            boom.Init(ID, Faction, 1, 4, 0, 2);
            boom.Setup(boomRadius);
            // The chain ends at the current point if the next step would cross terrain.
            if (Physics2D.Linecast(pos, pos + dir*attackMoveRate, 1<<LayerMask.NameToLayer("Terrain")))
            {
                break;
            }
            // Starting from i = 0, this allows at most six explosions with five steps of
            // dir*attackMoveRate between them.
            if(i>=5)
            {
                break;
            }
            pos += dir*attackMoveRate;
            yield return new WaitForSeconds(attackMoveInterval);
        }
        // The emitter fires from the last explosion point.
        emitter.transform.position = pos;
        emitter.Emit();
        RpcEmitParticle(emitter.transform.position);
    }

    [ClientRpc] void RpcAttackFX(Vector3 pos)
    {
        PoolManager.SharedInstance.GetEntity(boomPrefab).transform.position = pos;
    }
    [ClientRpc]
    void RpcEmitParticle(Vector3 pos)
    {
        emitter.EmitParticle(pos);
    }
}

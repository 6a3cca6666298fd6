/*
 * A bullet that, when it ends, splits through endSet a limited number of times. Each split fires
 * the emitter's bullets at half damage with this bullet's speed and force, and hands them the
 * remaining split count. The split particle then plays locally and on clients that are not the
 * server.
 */
using Mirror;
using UnityEngine;

public class BulletDivision : Bullet
{
    public BulletEmitter endSet;
    public int divideTimes;
    private int remainDivideTimes;

    public override void Setup(float speed, float range, bool isPenetration = false)
    {
        base.Setup(speed, range, isPenetration);

        endSet.Init(ID, Faction);
        remainDivideTimes = divideTimes;
    }

    public override void EndDamage()
    {
        // The post-decrement lets a count of 2 pass and hands 1 to SetDivisionMode. When the count
        // is 0, the test fails and the bullet simply ends.
        if (remainDivideTimes-- > 0)
        {
            endSet.Init(ID, Faction);
            endSet.damage = damage / 2;
            endSet.critRate = critRate;
            endSet.critMultiple = critMultiple;
            endSet.speed = speed;
            endSet.force = force;
            endSet.SetDivisionMode(remainDivideTimes);
            endSet.Emit(null);
            
            RpcEmitParticle(endSet.transform.position);
            EmitParticleFunction(endSet.transform.position);
        }

        base.EndDamage();
    }

    [ClientRpc]
    private void RpcEmitParticle(Vector3 pos)
    {
        if (NetworkServer.active) return;
        EmitParticleFunction(pos);
    }

    private void EmitParticleFunction(Vector3 pos)
    {
        endSet.EmitParticle(pos);
    }

    /// <summary>
    /// This overrides the count set in Setup, so it must be called after Setup, which resets the
    /// count to divideTimes.
    /// </summary>
    public void SetRemainTime(int times)
    {
        remainDivideTimes = times;
    }
}

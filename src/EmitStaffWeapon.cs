/*
 * Ranged weapon that fires through a BulletEmitter instead of spawning bullets itself. Each attack
 * plays particles and then starts a coroutine that emits count volleys, coolDown seconds apart.
 * Before each Emit it copies the weapon's current stats into the emitter. One bullet is used only
 * after the last volley.
 */
using System.Collections;
using Mirror;
using UnityEngine;

public class EmitStaffWeapon : RangedWeapon
{
    public BulletEmitter emitter;

    public GameObject particle;

    public int count = 1;

    public float coolDown = 0.1f;

    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        RpcFireParticle(info);
        if (particle != null)
        {
            PoolManager.SharedInstance.GetEntity(particle).transform.position = owner.Center.position;  
        }
        StartCoroutine(AttackCoroutine(info.direction));
    }

    private IEnumerator AttackCoroutine(Vector2 direction)
    {
        for (int i = 0; i < count; i++)
        {
            emitter.Init(owner.ID, owner.Faction);
            emitter.damage = Damage;
            emitter.critRate = critRate;
            emitter.critMultiple = critDamageMultiple;
            emitter.speed = shotSpeed;
            emitter.force = force;
            emitter.range = range;
            emitter.isPenetration = isPenetration;
            emitter.buffList.AddRange(buffList);
            emitter.Emit();
            // Plays the emit particle on clients at the emitter's position for each volley.
            RpcEmitParticle(emitter.transform.position);
            yield return new WaitForSeconds(coolDown);
        }
        // The bullet is spent only after the loop; with count 3 and coolDown 0.1 that is about 0.3
        // s after the attack.
        bulletRemains--;
    }

    [ClientRpc]
    private void RpcEmitParticle(Vector3 pos)
    {
        emitter.EmitParticle(pos);
    }
}

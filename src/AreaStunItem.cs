/*
 * On activation, has clients show an effect scaled to range. It drops a pooled explosion at the
 * caster and stuns every enemy within range for the skill's active duration. When isClearBullet is
 * set, it also ends the enemy bullets inside the same circle.
 */
using System.Collections;
using UnityEngine;
using Rewired;
using Mirror;

public class AreaStunItem : SkillItem
{
    public GameObject fxPrefab;
    public float range = 5;
    public bool isClearBullet = false;

    private GameObject fx;

    public override void Active(HumanoidObject caster, Hashtable data = null)
    {
        base.Active(caster, data);

        RpcActive(caster.transform.position);

        var explosionObj = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyAOEExplosion);
        explosionObj.transform.position = caster.transform.position;
        AOEExplosion damageObject = explosionObj.GetComponent<AOEExplosion>();
        damageObject.Init(caster.ID, caster.Faction, 20, 3, 0, 2, null);
        // Setup receives the same range that is used for the stun search and the bullet clearing
        // below.
        damageObject.Setup(range);

        CreatureObject[] targets = GlobalFunction.GetAreaEnemy(caster.transform.position, range);

        foreach (var target in targets)
        {
            BuffStun buffStun = new BuffStun(activeDuration, 0);
            target.AddBuff(buffStun);
        }

        if(isClearBullet)
        {
            // The mask is a single bit at the index of the layer named Damage, so only colliders
            // on that layer are returned.
            Collider2D[] colliders = Physics2D.OverlapCircleAll(caster.transform.position, range, 1<<LayerMask.NameToLayer("Damage"));
            foreach (var c in colliders)
            {
                DamageObject damage = c.GetComponent<DamageObject>();
                if (damage == null)
                {
                    continue;
                }

                // Damage objects from the caster's own faction are left alone, as are those that
                // are not bullets.
                if (damage.Faction == caster.Faction)
                {
                    continue;
                }

                if (!(damage is Bullet))
                {
                    continue;
                }

                // Only hostile bullets reach this call, which ends them.
                damage.EndDamage();
            }
        }
    }

    [ClientRpc]
    private void RpcActive(Vector3 pos)
    {
        if (fx == null)
        {
            fx = Instantiate(fxPrefab);
        }

        fx.transform.position = pos;
        // Scale grows in proportion to range: the default range of 5 gives 5/6, about 0.83, and a
        // range of 6 gives a scale of 1.
        fx.transform.localScale = Vector3.one * range / 6;
        fx.SetActive(true);
    }
}

/*
 * After each damage event, spawns a networked soul bullet at the target that follows the owner's
 * rotation and deals the stored damage.
 */
using Mirror;
using NorbeVex;
using UnityEngine;
using SimpleJSON;

public class EffectDeathScythe : Effect
{
    private HumanoidObject owner;
    private float damage;

    public EffectDeathScythe(HumanoidObject owner, float damage)
    {
        this.owner = owner;
        this.damage = damage;
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);
        //生成灵魂
        var obj = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyDeathScytheSoul);
        obj.transform.position = dmgTarget.transform.position;
        // NetworkServer.Spawn must run on the server, so this effect is for server-side damage
        // handling.
        NetworkServer.Spawn(obj);
        ClientManager.Instance.RpcSetFollowRotate(obj, owner.gameObject);
        obj.GetComponent<Bullet>().Init(owner.ID, owner.Faction, damage);
        // The bullet is set up with 15, 9999 and false as its arguments.
        obj.GetComponent<Bullet>().Setup(15, 9999, false);
    }
}

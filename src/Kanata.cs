/*
 * Katana whose charged attack, at level 1 or more, uses damageEntity2 and dashes the owner along
 * the attack direction, length units over duration seconds. The damage object then follows the
 * owner's center through an RPC. Uncharged attacks use damageEntity1 and no dash.
 */
using Mirror;
using UnityEngine;

public class Kanata : MeleeWeapon
{
    public GameObject damageEntity1;
    public GameObject damageEntity2;

    public float length = 8;
    public float duration = .4f;

    private float accumulatedLevel;

    protected override void AttackInside(AttackInfo info)
    {
        accumulatedLevel = info.accumulatedLevel;
        if (accumulatedLevel < 1)
        {
            damageEntity = damageEntity1;
        }
        else
        {
            damageEntity = damageEntity2;
            (owner as PlayerObject).Dodge(info.direction, length, duration);
        }
        base.AttackInside(info);
    }

    protected override void InitDamage(GameObject obj, AttackInfo info)
    {
        base.InitDamage(obj, info);

        if(accumulatedLevel >= 1)
        {
            RpcFollowTarget(obj);
        }
    }

    [ClientRpc]
    private void RpcFollowTarget(GameObject obj)
    {
        obj.GetComponent<FollowTarget>().SetTarget(owner.Center);
    }

}

/*
 * Fire trap that, after the base trap damage, adds a BuffDOTBurn with its tick count. The burn
 * goes to a creature of another faction, or to any creature when the trap's faction is None.
 */
using UnityEngine;
using Mirror;
using NorbeVex;

public class TrapFire : TrapDamage
{

    public int tick;

    protected override void Awake()
    {
        base.Awake();
        attribute = DamageAttribute.Fire;
    }

    #region life cycle
    public override void OnTriggerEnter2DInside(Collider2D other)
    {
        //死亡和无敌时会免疫陷阱     
        if (!IsTrapValid(other))
        {
            return;
        }

        base.OnTriggerEnter2DInside(other);
        // A tick of zero or less deals only the contact damage.
        if (tick <= 0)
        {
            return;
        }

        CreatureObject creature = other.GetComponent<CreatureObject>();
        //敌人之间不会起火
        //玩家对自己的持续火焰伤害 
        if(creature.Faction != Faction || Faction == Faction.None) //enemy不会对enemy 造成dot
        {
            creature.AddBuff(new BuffDOTBurn(tick));
        }
    }
    #endregion
}

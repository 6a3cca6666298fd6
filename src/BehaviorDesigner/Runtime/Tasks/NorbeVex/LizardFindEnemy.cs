/*
 * Narrows the inherited enemy search to CreatureObjects that do not ignore force buffs, can be
 * repelled, and own at least one non-trigger Collider2D. Any other IPetAttackable fails the
 * filter.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Pet")]
    [TaskDescription("蜥蜴寻找可拖拽的敌人")]
    public class LizardFindEnemy : IsEnemyNear
    {
        public override void OnStart()
        {
            base.OnStart();
            // The filter is assigned on each start and read by the inherited search in OnUpdate.
            filter = (iPetAttackable) =>
            {
                if (iPetAttackable is CreatureObject co)
                {
                    if (!co.IsIgnoreForceBuff && co.CanRepel)
                    {
                        //有未勾选isTrigger的碰撞器就判定可以拖拽
                        var colliders2Ds = co.GetComponents<Collider2D>();
                        foreach (var col in colliders2Ds)
                        {
                            if (!col.isTrigger)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            };
        }
    }
}

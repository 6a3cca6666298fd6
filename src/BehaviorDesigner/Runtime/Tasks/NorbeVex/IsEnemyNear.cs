/*
 * Pet conditional that searches the view radius on the Enemy and InteractiveObject layers for
 * hurtable IPetAttackable objects. Candidates must pass an optional subclass filter and a sight
 * test, and the nearest one's transform is written to the shared target; the task succeeds when
 * one is found. The sight test accepts an object inside a 150-degree cone around the owner's right
 * vector, or within alert distance. It also requires no Terrain or Default collider on the
 * straight line between the two.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Pet")]
    [TaskDescription("四处搜索可攻击的敌人或物品")]
    public class IsEnemyNear : CreatureConditional
    {
        /// <summary>
        /// Written on every update, and set to null when nothing is found.
        /// </summary>
        public SharedTransform target;

        /// <summary>
        /// When null, every hurtable candidate is accepted; when set, a false result drops that
        /// candidate.
        /// </summary>
        protected Func<IPetAttackable, bool> filter;

        protected const float viewAngle = 150f;

        public override TaskStatus OnUpdate()
        {
            var mask = (1 << LayerMask.NameToLayer("Enemy")) | (1 << LayerMask.NameToLayer("InteractiveObject"));
            Transform getT = WithinSight2D(viewAngle, creature.viewDistance, mask);
            target.Value = getT;
            if (getT != null)
            {
                return TaskStatus.Success;
            }
            else
            {
               return TaskStatus.Failure;
            }
        }

        protected Transform WithinSight2D(float viewAngle, float viewDistance, int mask)
        {
            Transform resultObj = null;
            //找出观察半径内指定图层内的物体.
            var col2Ds = Physics2D.OverlapCircleAll(transform.position, viewDistance, mask);
            
            if (col2Ds.Length > 0)
            {
                float distanceResult = float.PositiveInfinity;   //正无穷大
                for (int i = 0; i < col2Ds.Length; i++)
                {
                    var co = col2Ds[i].GetComponentInParent<IPetAttackable>();
                    if (co == null || !co.CanHurt)
                    {
                        continue;
                    }

                    if (filter != null && !filter(co))
                    {
                        continue;
                    }

                    // WithinSight returns the candidate's own transform or null, so the distance
                    // below is measured to co.Transform.
                    var transformResult = WithinSight(viewAngle, viewDistance, co.Transform);
                    if (transformResult == null)
                    {
                        continue;
                    }

                    var distance = Vector3.Distance(transformResult.position, transform.position);
                    if (distance < distanceResult)
                    {
                        distanceResult = distance;
                        resultObj = transformResult;
                    }
                }
            }
            //返回碰撞面积内与目标之间距离最近的物体的坐标.
            return resultObj;
        }

        private Transform WithinSight(float viewAngle, float viewDistance, Transform targetObject)
        {
            Transform TF = null;
            Vector3 direction = targetObject.position - transform.position;
            // The angle is taken against transform.right, so the cone faces the owner's local
            // right. With 150 degrees, a target up to 75 degrees off that axis is in view.
            float objAngle = Vector3.Angle(direction, transform.right);
            //实际距离小于设定的观察距离,且与目标角度小于设定的观察角度.或者小于发现距离.
            if ((direction.magnitude < viewDistance && objAngle < viewAngle * 0.5f) || (Vector3.Distance(transform.position, targetObject.position) < creature.alertDistance))
            {
                //没有其他物体挡住
                if (IsSightClear(targetObject))
                {
                    TF = targetObject;
                }
            }
            return TF;
        }
        private bool IsSightClear(Transform targetObject)
        {
            RaycastHit2D raycastHit;
            int mask = (1 << LayerMask.NameToLayer("Terrain"))
                       | (1 << LayerMask.NameToLayer("Default"));
                       
            // Any collider on those layers between the two positions blocks the sight, including
            // one on the target itself if it uses those layers.
            raycastHit = Physics2D.Linecast(transform.position, targetObject.position, mask);
            //检测是否有碰撞器在两点的直线上
            if (raycastHit.collider != null)
            {
                return false;  //有碰撞器挡住
            }
            return true;    //没有碰撞器挡住
        }
    }
}

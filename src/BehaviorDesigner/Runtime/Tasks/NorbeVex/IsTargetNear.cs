/*
 * Conditional that scans a circle of the creature's view distance on its targetLayerMask for other
 * living, hurtable CreatureObjects. It keeps those whose Center passes a sight test and stores the
 * nearest in the shared target, succeeding when one exists. The sight test accepts a Center inside
 * a 150-degree cone around the owner's right vector or within alert distance. It then needs a line
 * free of Terrain and Default colliders, unless the creature is a boss or leader.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Steering")]
    [TaskDescription("四处搜索可疑目标")]
    public class IsTargetNear : CreatureConditional
    {
        public SharedTransform target;

        protected const float viewAngle = 150f;

        public override TaskStatus OnUpdate()
        {
            // Bosses and leaders pass isIgnoreTerrain as true, so walls never hide targets from
            // them, though the cone and distance limits still apply.
            Transform getT = WithinSight2D(viewAngle, creature.viewDistance, creature.targetLayerMask, creature.IsBoss || creature.IsLeader);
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

        protected Transform WithinSight2D(float viewAngle, float viewDistance, int mask, bool isIgnoreTerrain)
        {
            Transform resultObj = null;
            //找出观察半径内指定图层内的物体.
            var col2Ds = Physics2D.OverlapCircleAll(transform.position, viewDistance, mask);
            
            if (col2Ds.Length > 0)
            {
                float distanceResult = float.PositiveInfinity;   //正无穷大
                for (int i = 0; i < col2Ds.Length; i++)
                {
                    // Resolving to the parent CreatureObject lets child colliders count as their
                    // creature, and the owner is skipped so it never targets itself.
                    var co = col2Ds[i].GetComponentInParent<CreatureObject>();
                    if (co == null || co == creature)
                    {
                        continue;
                    }

                    if (!co.isAlive || co.CanNotBeHurt)
                    {
                        continue;
                    }
                    
                    // co.Center is the transform that is tested and returned, so the shared target
                    // becomes that point's transform rather than the creature root.
                    var transformResult = WithinSight(viewAngle, viewDistance, co.Center, isIgnoreTerrain);
                    if (transformResult == null)
                    {
                        continue;
                    }

                    var distance = Vector3.Distance(transformResult.position, transform.position);
                    // Strict less-than keeps the first candidate found among equal distances.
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

        private Transform WithinSight(float viewAngle, float viewDistance, Transform targetObject, bool isIgnoreTerrain)
        {
            Transform TF = null;
            Vector3 direction = targetObject.position - transform.position;
            // For example, a target 80 degrees off transform.right falls outside the 75-degree
            // half cone, but is still accepted if it is closer than alertDistance.
            float objAngle = Vector3.Angle(direction, transform.right);
            //实际距离小于设定的观察距离,且与目标角度小于设定的观察角度.或者小于发现距离.
            if ((direction.magnitude < viewDistance && objAngle < viewAngle * 0.5f) || (Vector3.Distance(transform.position, targetObject.position) < creature.alertDistance))
            {
                //没有其他物体挡住
                if (IsSightClear(targetObject) || isIgnoreTerrain)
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

/*
 * Leader dash that runs the inherited Rush with "ready_attack" and "rush", switching the leader's
 * damage on and off through callbacks. It spawns a seed every dropDuration seconds while running,
 * and on end turns damage off and drops the target.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Leader")]
    public class PomegranateLeaderDash : MonsterDash
    {

        public float dropDuration = 1;
        private float timer;
        private PomegranateLeaderObject gua;
        
        public override void OnStart()
        {
            base.OnStart();
            if (gua == null)
            {
                gua = Owner.GetComponent<PomegranateLeaderObject>();
            }
            Rush("ready_attack", "rush" , ()=>{
                gua.ActiveDamage(true);
            },()=>{
                gua.ActiveDamage(false);
            }, true);
            timer = 0;
        }

        public override TaskStatus OnUpdate()
        {
            timer += Time.deltaTime;
            if (timer > dropDuration)
            {
                // Resetting to zero discards the excess time, so with dropDuration 1 and 0.02 s
                // frames, seeds come slightly over a second apart.
                timer = 0;
                gua.SpawnSeed();
            }
            return base.OnUpdate();
        }

        public override void OnEnd()
        {
            base.OnEnd();
            gua.ActiveDamage(false);
            creature.target = null;
        }
    }
}

/*
 * Pet action that moves toward a point at a fixed offset from its master, re-issuing SeekTo every
 * frame. It succeeds when the seek completes, when the master is gone, or after one second at
 * most.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Pet")]
    [TaskDescription("往目标移动")]
    public class FollowMaster : CreatureAction
    {
        public float offset = 2;
        PetObjectAddon pet;
        Vector3 padding;
                
        private float timer;
        public override void OnStart()
        {
            base.OnStart();
            if (pet == null)
            {
                pet = GetComponent<PetObjectAddon>();
            }

            // The integer Random.Range yields a whole-degree angle from 0 to 359. Rotating
            // Vector3.left by it places the goal on a circle of radius offset around the master,
            // chosen once per start.
            padding = Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360)) * Vector3.left * offset;
            timer = 0;
        }

        public override TaskStatus OnUpdate()
        {
            timer += Time.deltaTime;
            if (timer > 1)
            {
                isFinished = true;
            }

            if (!isFinished)
            {
                if (pet.master == null)
                {
                    isFinished = true;
                }
                else
                {
                    var pos = pet.master.transform.position + padding;
                    creature.SeekTo(pos, MoveFinished);
                }
            }
            
            return isFinished ? TaskStatus.Success : TaskStatus.Running;
        }


        void MoveFinished()
        {
            isFinished = true;
        }
    }
}

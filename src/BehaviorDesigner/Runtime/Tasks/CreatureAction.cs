using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Base of the game's action tasks. OnStart takes the owner's CreatureObject and clears
    /// isFinished, so a task runs afresh on every start. Unless a task overrides OnUpdate, it keeps
    /// running until isFinished is set. OnEnd stops the coroutine kept in task, if it still runs.
    /// </summary>
    public abstract class CreatureAction : Action
    {
        protected CreatureObject creature;

        /// <summary>Set by the task's own callbacks or coroutines when its work is done.</summary>
        protected bool isFinished;

        /// <summary>A coroutine started on the creature for this run; tasks clear it when it ends.</summary>
        protected Coroutine task;

        /// <summary>True when the creature has no target to act on.</summary>
        protected bool NoTarget
        {
            get { return creature == null || creature.target == null; }
        }

        public override void OnStart()
        {
            base.OnStart();
            creature = GetComponent<CreatureObject>();
            isFinished = false;
        }

        public override TaskStatus OnUpdate()
        {
            return isFinished ? TaskStatus.Success : TaskStatus.Running;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            // An interrupted task leaves no coroutine running on the creature.
            if (task != null)
            {
                if (creature != null)
                {
                    creature.StopCoroutine(task);
                }
                task = null;
            }
            isFinished = false;
        }
    }
}

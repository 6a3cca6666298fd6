using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("The return failure task will always return failure except when the child task is running.")]
    [TaskIcon("{SkinColor}ReturnFailureIcon.png")]
    public class ReturnFailure : Decorator
    {
        // The status of child after it has been executed.
        private TaskStatus executionStatus = TaskStatus.Inactive;

        /// <summary>
        /// Can the task execute?
        /// </summary>
        /// <returns>True if the task can execute.</returns>
        public override bool CanExecute()
        {
            // The child runs once. It may start while inactive and continue while running, and it
            // stops after any finished result.
            return executionStatus == TaskStatus.Inactive || executionStatus == TaskStatus.Running;
        }

        /// <summary>
        /// The child task has run.
        /// </summary>
        /// <param name="childStatus">The child task's status.</param>
        public override void OnChildExecuted(TaskStatus childStatus)
        {
            executionStatus = childStatus;
        }

        /// <summary>
        /// The task has been decorated. Do any status mofidications.
        /// </summary>
        /// <param name="status">The task's current status.</param>
        /// <returns>The modified status.</returns>
        public override TaskStatus Decorate(TaskStatus status)
        {
            // Failure already maps to failure, so only success needs changing. Running passes
            // through unchanged, so the branch still waits on the child.
            if (status == TaskStatus.Success) {
                return TaskStatus.Failure;
            }
            return status;
        }


        public override void OnEnd()
        {
            // Reset so that the next activation of this branch runs the child again.
            executionStatus = TaskStatus.Inactive;
        }
    }
}

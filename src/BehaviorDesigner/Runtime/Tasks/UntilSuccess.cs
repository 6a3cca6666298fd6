using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("The until success task will keep executing its child task until the child task returns success.")]
    [TaskIcon("{SkinColor}UntilSuccessIcon.png")]
    public class UntilSuccess : Decorator
    {
        // The status of child after it has been executed.
        private TaskStatus executionStatus = TaskStatus.Inactive;

        /// <summary>
        /// Can the task execute?
        /// </summary>
        /// <returns>True if the task can execute.</returns>
        public override bool CanExecute()
        {
            // A new run starts only before the first result or after a failure. The first success
            // ends the loop and is returned unchanged.
            return executionStatus == TaskStatus.Failure || executionStatus == TaskStatus.Inactive;
        }

        /// <summary>
        /// The child task has run.
        /// </summary>
        /// <param name="childStatus">The child task's status.</param>
        public override void OnChildExecuted(TaskStatus childStatus)
        {
            executionStatus = childStatus;
        }


        public override void OnEnd()
        {
            // Reset so that the loop can start over on the next activation.
            executionStatus = TaskStatus.Inactive;
        }
    }
}

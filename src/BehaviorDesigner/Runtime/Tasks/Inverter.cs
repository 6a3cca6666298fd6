using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("The inverter task will invert the return value of the child task after it has finished executing. If the child returns success, the inverter task will return failure. If the child returns failure, the inverter task will return success.")]
    [TaskIcon("{SkinColor}InverterIcon.png")]
    public class Inverter : Decorator
    {
        // The status of child after it has been executed.
        private TaskStatus executionStatus = TaskStatus.Inactive;

        /// <summary>
        /// Can the task execute?
        /// </summary>
        /// <returns>True if the task can execute.</returns>
        public override bool CanExecute()
        {
            // The child runs only before its first result or while it is still running. Once it
            // returns success or failure, it is not re-run.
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
            // Only the two finished results are swapped. Running and Inactive pass through
            // unchanged, so a running child keeps this branch waiting.
            if (status == TaskStatus.Failure) {
                return TaskStatus.Success;
            }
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

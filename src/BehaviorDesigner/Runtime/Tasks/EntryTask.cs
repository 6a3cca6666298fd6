/*
 * Parent task node that accepts at most one child task.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskIcon("{SkinColor}EntryIcon.png")]
    public class EntryTask : ParentTask
    {
        public override int MaxChildren() { return 1; }
    }
}

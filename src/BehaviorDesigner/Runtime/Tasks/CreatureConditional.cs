namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Base of the game's conditional tasks. OnStart takes the owner's CreatureObject, which
    /// OnUpdate then checks.
    /// </summary>
    public abstract class CreatureConditional : Conditional
    {
        protected CreatureObject creature;

        /// <summary>True when the creature has no target.</summary>
        protected bool NoTarget
        {
            get { return creature == null || creature.target == null; }
        }

        public override void OnStart()
        {
            base.OnStart();
            creature = GetComponent<CreatureObject>();
        }
    }
}

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Base of the game's conditional tasks. OnStart takes the owner's CreatureObject, which each
    /// task's OnUpdate then checks.
    /// </summary>
    public abstract class CreatureConditional : Conditional
    {
        protected CreatureObject creature;

        public override void OnStart()
        {
            base.OnStart();
            creature = GetComponent<CreatureObject>();
        }
    }
}

/// <summary>
/// Event that carries one CreatureObject reference, set once by its constructor.
/// </summary>
public class CreatureReviveEvent:NorbeVex.Event
{
    public CreatureObject creature;
    
    public CreatureReviveEvent(CreatureObject creature)
    {
        this.creature = creature;
    }
}

/*
 * Event carrying a dead creature and whether it was killed, which defaults to true.
 */
using NorbeVex;

public class CreatureDeadEvent : Event {
    public CreatureObject creature;
    public bool isKilled;

    public CreatureDeadEvent(CreatureObject creature, bool isKilled = true) {
        this.creature = creature;
        this.isKilled = isKilled;
    }
}

/*
 * Event carrying the creature that has just been created.
 */
using NorbeVex;

public class CreatureBornEvent : Event {
    public CreatureObject creature;

    public CreatureBornEvent(CreatureObject creature) {
        this.creature = creature;
    }
}

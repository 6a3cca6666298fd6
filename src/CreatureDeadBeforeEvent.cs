/*
 * Event carrying a dying creature, whether it was killed (true by default) and an optional coin
 * count that is null unless given.
 */
using NorbeVex;

public class CreatureDeadBeforeEvent : Event {
    public CreatureObject creature;
    public bool isKilled;
    public int? dropCoin;

    public CreatureDeadBeforeEvent(CreatureObject creature, bool isKilled = true, int? dropCoin = null) {
        this.creature = creature;
        this.isKilled = isKilled;
        this.dropCoin = dropCoin;
    }
}

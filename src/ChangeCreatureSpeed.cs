/*
 * Server side, slows each non-trigger creature touching this trigger by adding a
 * BuffSlowDown(0.1f) on every physics step it stays inside.
 */
using Mirror;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class ChangeCreatureSpeed : MonoBehaviour
{
    public Faction faction;
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!NetworkServer.active) return;
        if (collision.isTrigger) return;

        var creature = collision.GetComponentInChildren<CreatureObject>();
        // A Neutral zone slows all factions; any other faction spares its own creatures.
        if (creature == null || (creature.Faction == faction && faction != Faction.Neutral))
        {
            return;
        }

        //创建buff
        creature.AddBuff(new BuffSlowDown(0.1f));
    }
}

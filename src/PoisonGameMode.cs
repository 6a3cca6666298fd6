/*
 * A hard mode in which each dying creature that is neither a player nor a minion leaves a poison
 * area. On the server, Load subscribes to creature deaths and Unload removes the listener. The
 * handler takes a poison circle from the pool and places it at the creature's centre. It then
 * spawns the circle on the network and initialises its DamageObject with the dead creature's ID
 * and faction.
 */
using Mirror;
using NorbeVex;
using UnityEngine;

public class PoisonGameMode : GameMode
{
    public PoisonGameMode() {
        describeTerm = "hardMode_deadpoison";
    }
    
    public override void Load() {
        base.Load();

        if (!NetworkServer.active) {
            return;
        }

        EventDispatcher.Instance.AddListener<CreatureDeadEvent>(OnCreatureDead);
    }

    public override void Unload() {
        base.Unload();

        if (!NetworkServer.active) {
            return;
        }

        EventDispatcher.Instance.RemoveListener<CreatureDeadEvent>(OnCreatureDead);
    }

    private void OnCreatureDead(CreatureDeadEvent e) {
        if (e.creature.isMinoin || e.creature.Faction == Faction.Player) {
            return;
        }

        var aoe = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyPoisonCircle);
        // The position is set before Spawn so the spawn message carries it.
        aoe.transform.position = e.creature.Center.position;
        NetworkServer.Spawn(aoe);
        
        var m = aoe.GetComponent<DamageObject>();
        m.Init(e.creature.ID, e.creature.Faction, null);
    }
}

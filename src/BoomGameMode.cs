/*
 * A hard mode in which each non-player creature explodes on death. On the server, Load subscribes
 * two death handlers. The before-death handler makes the creature flash red on clients. The death
 * handler takes an AOE explosion from the pool at the creature's centre and broadcasts the bomb
 * effect. Unload removes both handlers on the server, so it must run on the same side as Load.
 */
using Mirror;
using NorbeVex;
using UnityEngine;

public class BoomGameMode : GameMode
{
    public BoomGameMode() {
        describeTerm = "hardMode_selfbomb";
    }
    
    public override void Load() {
        base.Load();

        // Listeners exist only on the server; clients see the results only through the RPCs the
        // handlers send.
        if (!NetworkServer.active) {
            return;
        }

        EventDispatcher.Instance.AddListener<CreatureDeadBeforeEvent>(OnCreatureDeadBefore);
        EventDispatcher.Instance.AddListener<CreatureDeadEvent>(OnCreatureDead);
    }

    public override void Unload() {
        base.Unload();

        if (!NetworkServer.active) {
            return;
        }

        EventDispatcher.Instance.RemoveListener<CreatureDeadBeforeEvent>(OnCreatureDeadBefore);
        EventDispatcher.Instance.RemoveListener<CreatureDeadEvent>(OnCreatureDead);
    }

    private void OnCreatureDeadBefore(CreatureDeadBeforeEvent e) {
        if (!NetworkServer.active) {
            return;
        }

        if (e.creature.Faction == Faction.Player) {
            return;
        }

        // An inactive creature gets no flash RPC, but still explodes in the death handler.
        if (e.creature.isActiveAndEnabled) {
            e.creature.RpcFastFlashing(Color.red);
        }
    }

    private void OnCreatureDead(CreatureDeadEvent e) {
        if (e.creature.Faction == Faction.Player) {
            return;
        }

        var aoe = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyAOEExplosion);
        var aoeScript = aoe.GetComponent<AOEExplosion>();
        // The explosion carries the dead creature's ID and faction.
        aoeScript.Init(e.creature.ID, e.creature.Faction, 2, 8f, 0f, 2f, null);
        // fires attck
        aoeScript.Setup(1.5f);
        aoe.transform.position = e.creature.Center.position;

        // Mirror: just show fx via server
        ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXBombBoomS, e.creature.Center.position, Quaternion.identity);
    }
}

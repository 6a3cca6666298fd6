/*
 * Links a summoned minion to its host. SetMaster must run first; it marks the creature as a minion
 * and makes it die when the host dies. Disabling calls the host's OnMinionDead and removes this
 * component, whose destruction undoes both links.
 */
using UnityEngine;

public class SummonMinion : MonoBehaviour {
    private CreatureObject creature;
    private CreatureObject master;
    private ISummonControl summonControl;

    public void SetMaster(ISummonControl host) {
        summonControl = host;
        master = host as CreatureObject;
        master.OnDead += FollowDead;
        creature = GetComponentInChildren<CreatureObject>();
        creature.NetworkisMinoin = true;
    }

    private void OnDisable() {
        summonControl.OnMinionDead();
        Destroy(this);
    }

    private void OnDestroy() {
        master.OnDead -= FollowDead;
        creature.NetworkisMinoin = false;
    }

    void FollowDead() {
        creature.TryDead(false);
    }
}

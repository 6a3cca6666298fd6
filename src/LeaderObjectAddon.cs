/*
 * Makes a creature show as a mini boss: every client instantiates a mini-boss health bar bound to
 * this creature. The current HP and shield values are then sent to clients.
 */
using Mirror;
using UnityEngine;

public class LeaderObjectAddon : NetworkBehaviour
{
    public void Active()
    {
        RpcActive();

        var comp = GetComponent<CreatureObject>();

        comp.RpcHpInvoke(comp.CurrentHp, comp.HpMax);
        comp.RpcShieldInvoke(comp.CurrentShield, comp.ShieldMax);
    }

    [ClientRpc]
    void RpcActive()
    {
        var obj = GameObject.Instantiate(Resources.Load<GameObject>("UI/UIMiniBossHp")).GetComponent<UIBossHp>();
        obj.SetBoss(GetComponent<CreatureObject>());
    }
}

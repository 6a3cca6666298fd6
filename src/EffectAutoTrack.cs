/*
 * Asks clients to add tracking movement to bullets when they are cast; other damage objects are
 * ignored.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectAutoTrack : Effect
{
    public override void OnCast(DamageObject dmg)
    {
        if (dmg is Bullet)
        {
            ClientManager.Instance.RpcAddTrackMove(dmg.gameObject);
        }
    }
}

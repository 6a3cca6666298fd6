/*
 * A creature that explodes on its "explosion" animation event, creating area damage under the
 * Neutral faction rather than its own, with FX on clients. Being hurt clears its Spine track 2.
 */
using DG.Tweening;
using UnityEngine;
using Spine;
using Mirror;

public class SugarappleObject : CreatureObject
{
    public AOECreater explosion;

    protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "explosion")
        {
            explosion.Init(ID, Faction.Neutral);
            explosion.Create();
            RpcAoeCreateFX();
        }
    }

    [ClientRpc]
    void RpcAoeCreateFX()
    {
        explosion.CreateFX();
    }

    protected override void Hurt(DamageInfo damageInfo)
    {
        base.Hurt(damageInfo);
        ClientManager.Instance.ClearTrack(spine, 2);
    }
}

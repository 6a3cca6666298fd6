/*
 * A creature whose body damage is switched on at Init and switched off when it dies. Its
 * shellBroken animation event makes every client show fog and break particles and drop a pooled
 * shell piece.
 */
using Mirror;
using Spine;
using Spine.Unity;
using UnityEngine;
using DG.Tweening;

public class DurianBeetle : CreatureObject
{
    public GameObject shell;
    public GameObject breakParticle;
    public GameObject bodyDamage;

    public override void Init(int? id = null)
    {
        base.Init(id);
        RpcActiveBodyDamage(true);
        // Damage is turned off through an RPC so clients hide the damage object as well.
        OnDead += () =>
        {
            RpcActiveBodyDamage(false);
        };
    }

    [ClientRpc]
    void RpcActiveBodyDamage(bool value)
    {
        bodyDamage.SetActive(value);
    }

    protected override void OnSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "shellBroken")
        {
            RpcShieldBroken();
        }
    }

    [ClientRpc]
    void RpcShieldBroken()
    {
        PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXSpeedDownFog).transform.position = transform.position;
        PoolManager.SharedInstance.GetEntity(breakParticle, 1).transform.position = transform.position;
        var entity = PoolManager.SharedInstance.GetEntity(shell, 1);
        entity.transform.position = transform.position;
        // The dropped shell is sent upward through its DropObject.
        entity.GetComponent<DropObject>().SetDirection(Vector2.up);
    }
}

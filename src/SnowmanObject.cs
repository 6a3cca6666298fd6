/*
 * A suicide creature that jumps and explodes. At the "jump" event it becomes unhurtable and moves
 * to the Cover layer. DestroySelf creates the explosion damage and FX before the base suicide, and
 * after death a network-spawned residue is left behind.
 */
using Mirror;
using UnityEngine;

public class SnowmanObject : SuicideCreatureObject
{
    public AOECreater explosion;
    public GameObject residue;
    public GameObject destyoySelfResidue;

    public override void Init(int? id = null)
    {
        base.Init(id);
        RpcSetFly(false);
    }

    protected override void OnSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "jump")
        {
            SetCanNotBeHurt("Suicide");
            RpcSetFly(true);
        }
    }

    [ClientRpc]
    void RpcSetFly(bool isFly)
    {
        bodyRenderer.sortingLayerName = isFly ? "Cover" : "Default";
    }

    public override void DestroySelf()
    {
        EmittAndSummon();
        base.DestroySelf();
    }

    protected override void AfterDead(bool isKilled)
    {
        base.AfterDead(isKilled);
        GameObject residueGO;

        residueGO = UnityEngine.Object.Instantiate(residue);
        residueGO.transform.position = transform.position;

        NetworkServer.Spawn(residueGO);
    }

    protected void EmittAndSummon()
    {
        explosion.Init(ID, Faction);
        explosion.Create();
        EmittAndSummonFX();
        // The FX runs here on the server and again through the RPC on clients, so on a host both
        // can run.
        RpcEmittAndSummon();
    }

    [ClientRpc]
    void RpcEmittAndSummon()
    {
        EmittAndSummonFX();
    }

    void EmittAndSummonFX()
    {
        explosion.CreateFX();
        // This pooled residue is placed locally on each side rather than network-spawned, unlike
        // the one in AfterDead.
        GameObject residueGO = PoolManager.SharedInstance.GetEntity(destyoySelfResidue, 1);
        residueGO.transform.position = transform.position;
    }
}

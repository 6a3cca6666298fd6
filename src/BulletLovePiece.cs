/*
 * A bomb fragment that first spirals with the multi-vortex movement and then switches to homing
 * after duration seconds. Init starts a server coroutine for the switch, and two client RPCs each
 * enable one movement component and disable the other.
 */
using System.Collections;
using Mirror;

/// <summary>
/// 炸弹碎片
/// </summary>
public class BulletLovePiece : Bullet
{
    public float duration = 0.55f;
    public BulletMovementMultiVortex bulletMovementMultiVortex;
    public BulletMovementTrack bulletMovementTrack;

    public override void Init(int ownerID, Faction faction, float? damage = null, float force = 0f, float critRate = 0f, float critMultiple = 2f, System.Collections.Generic.List<Effect> effectList = null)
    {
        base.Init(ownerID, faction, damage, force, critRate, critMultiple, effectList);
        StartCoroutine(SetupMovementCoroutine());
    }

    IEnumerator SetupMovementCoroutine()
    {
        RpcVortex();
        yield return new UnityEngine.WaitForSeconds(duration);
        RpcTrack();
    }

    [ClientRpc]
    void RpcVortex()
    {
        bulletMovementTrack.enabled = false;
        bulletMovementMultiVortex.enabled = true;
    }

    [ClientRpc]
    void RpcTrack()
    {
        bulletMovementMultiVortex.enabled = false;
        bulletMovementTrack.enabled = true;
    }
}

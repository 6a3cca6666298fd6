using DG.Tweening;
using Mirror;
using UnityEngine;

/// <summary>
/// Candle missile of the cake boss. A warning mark appears at the landing point and fades in
/// while the missile falls dropHeight units onto it over fireDuration; on landing the AOE explodes
/// for the cake and this object is unspawned.
/// </summary>
public class CandleMissile : NetworkBehaviour
{
    public Transform missle;
    public SpriteRenderer mark;
    public AOECreater explosion;
    public float fireDuration = 1.2f;
    public float dropHeight = 25f;

    /// <summary>
    /// Server only. pos is the landing point; ownerID is credited with the explosion.
    /// </summary>
    public void Fire(int ownerID, Vector3 pos)
    {
        transform.position = pos;
        RpcFire(pos);

        missle.DOKill();
        missle.localPosition = new Vector3(0, dropHeight, 0);
        missle.DOLocalMove(Vector3.zero, fireDuration)
            .SetEase(Ease.InQuad)
            .OnComplete(() =>
            {
                explosion.Init(ownerID, Faction.Monster);
                explosion.Create();
                explosion.CreateFX();
                RpcAoeCreateFX();

                NetworkServer.UnSpawn(gameObject);
                gameObject.SetActive(false);
            });
    }

    [ClientRpc]
    private void RpcFire(Vector3 pos)
    {
        // The mark fades from 10% alpha to full as the warning.
        mark.color = new Color(1, 1, 1, 0.1f);
        mark.DOColor(Color.white, fireDuration);

        // On a host the server already placed the drop and runs the fall in Fire.
        if (NetworkServer.active)
            return;

        transform.position = pos;
        missle.localPosition = new Vector3(0, dropHeight, 0);
        missle.DOLocalMove(Vector3.zero, fireDuration).SetEase(Ease.InQuad);
    }

    [ClientRpc]
    private void RpcAoeCreateFX()
    {
        // The host has already shown the explosion in Fire.
        if (NetworkServer.active)
            return;
        explosion.CreateFX();
    }
}

/*
 * Drops the missile from 20 units above onto this object's local origin over fireDuration with a
 * cubic ease-in, then fires an AOE that carries this object's owner, faction, damage, crit and
 * effects. Fire runs on the server, which tweens the missile itself and tells clients to fade in
 * the target mark and play the same fall. The AOE effect plays on the server and again on clients
 * through an RPC.
 */
using DG.Tweening;
using Mirror;
using UnityEngine;

public class MagicBookDropFire : DamageObject
{
    float fireDuration = 0.5f;
    public Transform missle;
    public SpriteRenderer mark;
    public AOECreater explosion;

    /// <summary>
    ///  调用开火
    /// </summary>
    public void Fire()
    {
        RpcFire();
        missle.transform.localPosition = new Vector3(0, 20, 0);
        // The callback runs only once the fall finishes, so the AOE lands fireDuration after Fire
        // and the object is then unspawned and hidden.
        missle.transform.DOLocalMove(Vector3.zero, fireDuration).SetEase(Ease.InCubic).OnComplete(delegate ()
        {
            // 激活AOE子弹
            explosion.Init(ID, Faction, damage, force, critRate, critMultiple, effectList);
            explosion.Create();
            // 制造AOE特效
            explosion.CreateFX();
            RpcAoeCreateFX();
            // 自己飞行器消失
            NetworkServer.UnSpawn(gameObject);
            gameObject.SetActive(false);
        });
    }

    [ClientRpc]
    private void RpcFire()
    {
        mark.color = new Color(1, 1, 1, 0.1f);
        mark.DOColor(Color.white, fireDuration);

        // A host is both server and client, so it skips this second tween of the missile that Fire
        // already moves.
        if (NetworkServer.active)
        {
            return;
        }
        missle.transform.localPosition = new Vector3(0, 20, 0);
        missle.transform.DOLocalMove(Vector3.zero, fireDuration).SetEase(Ease.InCubic);
    }

    [ClientRpc]
    private void RpcAoeCreateFX()
    {
        explosion.CreateFX();
    }
}

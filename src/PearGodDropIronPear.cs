/*
 * Drops an iron pear at a position. Clients place the marker and put a missile 30 units above it,
 * fading the marker in, while the server tweens the missile down over fireDuration. On landing the
 * server creates an explosion AOE, shows its effect, spawns a pooled PearGodIronPear there with
 * onActive attached, and removes itself.
 */
using DG.Tweening;
using Mirror;
using System;
using UnityEngine;

public class PearGodDropIronPear : NetworkBehaviour
{
    public Transform missle;
    public SpriteRenderer mark;
    public AOECreater explosion;
    public PearGodIronPear ironPearPrefab;
    private float fireDuration = 1.5f;
    
    public void Fire(int ownerID, Vector3 pos, System.Action onActive = null)
    {
        RpcFire(pos);

        //發射
        missle.DOLocalMove(Vector3.zero, fireDuration)
            .SetEase(Ease.InQuad)
            .OnComplete(() =>
            {
                explosion.Init(ownerID, Faction.Monster);
                explosion.Create();
                RpcAoeCreateFX();
                // The server plays the effect itself as well.
                explosion.CreateFX();

                GameObject i = PoolManager.SharedInstance.GetEntity(ironPearPrefab.gameObject);
                if (onActive != null)
                {
                    i.GetComponent<PearGodIronPear>().OnActive += onActive;
                }
                i.transform.position = transform.position;
                NetworkServer.Spawn(i);

                NetworkServer.UnSpawn(gameObject);
                gameObject.SetActive(false);
            });
    }

    [ClientRpc]
    private void RpcFire(Vector3 pos)
    {
        transform.position = pos;
        missle.transform.localPosition = new Vector3(0, 30, 0);
        mark.color = new Color(1,1,1,0.1f);
        mark.DOColor(Color.white, fireDuration);

        // The host already runs this tween in Fire, so only pure clients start their own copy to
        // show the fall.
        if (NetworkServer.active)
            return;

        missle.DOLocalMove(Vector3.zero, fireDuration)
            .SetEase(Ease.InQuad);
        
    }

    [ClientRpc]
    private void RpcAoeCreateFX()
    {
        explosion.CreateFX();
    }
}

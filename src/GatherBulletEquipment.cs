/*
 * Absorbs ranged projectiles, stores their damage, and after a release period fires a ring of
 * neutral bullets before resting. The server's DamageMutex removes each absorbed projectile, adds
 * to suckDamage and sends the running total to clients. On the first absorption, clients start the
 * release timer. Update wobbles the bubble until releaseDuration passes; the server then spawns
 * the bullets. RestCoroutine hides the bubble and disables mutexCollider for restDuration.
 * isClose, which is set by UnlockRoomEvent or restored from storage, keeps it resting for good.
 */
using UnityEngine;
using Mirror;
using DG.Tweening;
using SimpleJSON;
using NorbeVex;

public class GatherBulletEquipment : DamageObject
{
    public float releaseDuration = 5f;
    public float restDuration = 3f;

    public float scaleRate = 2f; // 原来0.8，调大要不然容易让人困惑
    public float maxScale = 0.1f;

    public int maxCount = 15;
    public float countEachDamage = 7;

    public SoundMod mutexSoundMod;

    public GameObject showObj;
    public GameObject releaseObj;
    public SpriteRenderer showSpriteRenderer;
    public Sprite[] showSprites;
    public GameObject suckObj;
    public GameObject restObj;

    public Collider2D mutexCollider;
    public GameObject breakPrefab;
    public GameObject bulletPrefab;

    float suckDamage;

    bool isReleasing;
    float releaseStartTime;
    bool isClockwise;

    Tween punchTween;
    bool isClose;

    protected override void Awake() {
        base.Awake();
        // This random ID is passed as the owner of every bullet it fires.
        ID = Random.Range(0, int.MaxValue);
        restObj.SetActive(false);
        releaseObj.SetActive(false);
    }
    System.Collections.IEnumerator Start()
    {
        if (!NetworkServer.active)
        {
            yield break;
        }
        // Registering the listener, setting up storage and any RpcRest all wait until clients
        // report ready.
        yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);
        EventDispatcher.Instance.AddListener<UnlockRoomEvent>(OnUnlockRoomEvent);

        var sItem = GetComponent<StorageItem>();
        if (sItem == null) sItem = gameObject.AddComponent<StorageItem>();
        // The save callback writes isClose and the load callback reads it back; if isClose is true
        // by the next check, all clients enter the permanent rest state.
        sItem.Setup(
            () =>
            {
                sItem.Data["IsClose"] = isClose;
            },
            () =>
            {
                isClose = sItem.Data["IsClose"];
            }
        );
        if (isClose) {
            RpcRest();
        }
    }
    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<UnlockRoomEvent>(OnUnlockRoomEvent);
    }

    void OnUnlockRoomEvent(UnlockRoomEvent e)
    {
        if (!NetworkServer.active)
        {
            return;
        }
        RpcRest();
    }

    [ClientRpc]
    void RpcRest()
    {
        // With isClose set, RestCoroutine never reopens the bubble.
        isClose = true;
        Rest();
    }

    protected override bool IsDamageMutex(DamageObject dmg)
    {
        // Only Range-category damage objects are absorbed; everything else goes through the base
        // handling.
        if (dmg.category == DamageCategory.Range)
        {
            return true;
        }
        return false;
    }

    protected override void DamageMutex(DamageObject dmg)
    {
        NetworkServer.UnSpawn(dmg.gameObject);
        dmg.gameObject.SetActive(false);

        // Player projectiles add their own damage; any other faction adds a flat 10. The RPC
        // carries the running total, not the increment.
        if (dmg.Faction == Faction.Player)
        {
            suckDamage += dmg.damage;
        }
        else
        {
            suckDamage += 10;
        }
        RpcDamageMutex(suckDamage);
    }
    [ClientRpc]
    void RpcDamageMutex(float suckDamage)
    {
        // Only the first absorption of a cycle sets releaseStartTime, so later hits do not extend
        // the release.
        if (!isReleasing)
        {
            isReleasing = true;
            releaseStartTime = Time.time;
        }
        if (mutexSoundMod != null) {
            mutexSoundMod.Play();
        }
        if (!releaseObj.activeSelf) {
            releaseObj.SetActive(true);
        }

        // 根据吸到的伤害设置不同的气泡图片
        int nowSpriteIndex = Mathf.Clamp((int)(suckDamage / countEachDamage / maxCount * showSprites.Length), 0, showSprites.Length - 1);
        showSpriteRenderer.sprite = showSprites[nowSpriteIndex];

        punchTween?.Kill();
        // Kills the previous punch and resets the scale so that rapid hits do not compound the
        // enlargement.
        showObj.transform.localScale = Vector3.one;
        punchTween = showObj.transform.DOPunchScale(Vector3.one * 0.4f, 0.1f);
    }

    protected override void Update()
    {
        base.Update();
        if (isReleasing)
        {
            float time = Time.time - releaseStartTime;
            // Despite its name, this holds the current x scale of the bubble.
            float speed = showSpriteRenderer.transform.localScale.x;

            float rate = time * scaleRate;
            float max = Mathf.Min(time * maxScale, maxScale); // 随时间逐渐变大振幅的最大值
            // The direction flips once the scale passes 1 + max while growing or drops below 1 −
            // max while shrinking; with maxScale 0.1 the bound reaches its full size after one
            // second.
            if (isClockwise && speed > 1 + max || !isClockwise && speed < 1 - max)
            {
                isClockwise = !isClockwise;
            }

            showSpriteRenderer.transform.localScale += Vector3.one * (isClockwise ? rate : -rate) * Time.deltaTime;
            if (time >= releaseDuration) {
                isReleasing = false;
                releaseObj.SetActive(false);
                if (NetworkServer.active) {
                    // Example: 70 stored damage gives min(15, 5 + 10) = 15 bullets of about 4.67
                    // damage each, spaced 24° apart. With zero damage, 5 bullets of 0 damage are
                    // fired.
                    int count = Mathf.Min(maxCount, 5 + (int)(suckDamage / countEachDamage));
                    float bulletDamge = suckDamage / count;
                    for (int i = 0; i < count; ++i) {
                        var entity = PoolManager.SharedInstance.GetEntity(bulletPrefab);
                        var bullet = entity.GetComponent<Bullet>();
                        bullet.Init(ID, global::Faction.Neutral, bulletDamge, force, critRate, critMultiple);
                        bullet.Setup(5f + Mathf.Min(bulletDamge / 5, 4), 20, false);
                        bullet.transform.position = transform.position;
                        bullet.transform.localScale = Vector3.one * (1 + bulletDamge/30);
                        bullet.transform.rotation = Quaternion.Euler(0,0, 360f / count * i);
                        NetworkServer.Spawn(entity);
                        // The spawned pooled entity's active state, rotation and scale are pushed
                        // to clients.
                        RpcSetDamageEntityStatus(entity, entity.activeSelf, entity.transform.rotation, entity.transform.localScale);
                    }
                }
                // Every peer runs this reset, but only the server's field ever accumulated.
                suckDamage = 0;

                //go to rest
                StartCoroutine(RestCoroutine());
            }
        }
    }

    [ClientRpc]
    void RpcSetDamageEntityStatus(GameObject obj, bool active, Quaternion rot, Vector3 localScale)
    {
        if (obj == null) {
            return;
        }
        obj.SetActive(active);
        obj.transform.rotation = rot;
        obj.transform.localScale = localScale;
    }

    /// <summary>
    /// Runs on every peer, because each peer's Update reaches it.
    /// </summary>
    System.Collections.IEnumerator RestCoroutine()
    {
        Rest();
        yield return new WaitForSeconds(restDuration);
        if (isClose) {
            yield break;
        }
        showSpriteRenderer.transform.localScale = Vector3.one;
        showObj.SetActive(true);
        suckObj.SetActive(true);
        restObj.SetActive(false);
        mutexCollider.enabled = true;
    }

    void Rest()
    {
        // 休息状态炸掉
        PoolManager.SharedInstance.GetEntity(breakPrefab).transform.position = transform.position;
        isReleasing = false;
        showSpriteRenderer.sprite = showSprites[0];
        showObj.SetActive(false);
        suckObj.SetActive(false);
        restObj.SetActive(true);
        // With mutexCollider disabled, no more projectiles are absorbed until RestCoroutine
        // re-enables it.
        mutexCollider.enabled = false;
    }
}

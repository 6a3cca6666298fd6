/*
 * Runs a crushing weight trap. On the server, any non-trigger collider staying in the trap's
 * trigger makes every client play the drop sequence: a warning, the weight falling from 25 units
 * above while its shadow darkens, a 0.1 second damage burst, a rest with terrain enabled, then the
 * rise back. isDroping blocks new drops until the sequence ends, and isClose, set by a room unlock
 * and saved through StorageItem, stops drops for good.
 */
using DG.Tweening;
using Mirror;
using NorbeVex;
using System.Collections;
using UnityEngine;

public class Weight : NetworkBehaviour
{
    public GameObject waringGo;
    public GameObject weightGoDrop;
    public GameObject weightGoHitGround;
    public GameObject weightGoUp;
    public DamageObject damageObject;

    public GameObject terrainGO;
    public SpriteRenderer shadow;
    public GameObject boomFX;
    public float shadowStartAlpha = 0.4f;

    public float warningDuration = 1;
    public float dropDuration = 0.5f;
    public float waitDuration = 1;
    public float upDuration = 0.5f;

    bool isDroping;
    bool isClose;
    /// <summary>
    /// All stage objects start hidden and the shadow starts at its starting alpha, so only the
    /// active stage of DropCoroutine is ever visible.
    /// </summary>
    void Awake()
    {
        //設定陰影初始透明度
       var c = shadow.color;
        c.a = shadowStartAlpha;
        shadow.color = c;

        terrainGO.SetActive(false);
        weightGoDrop.SetActive(false);
        weightGoHitGround.SetActive(false);
        weightGoUp.SetActive(false);
        damageObject.gameObject.SetActive(false);
        waringGo.SetActive(false);
        boomFX.SetActive(false);

        EventDispatcher.Instance.AddListener<UnlockRoomEvent>(OnUnlockRoomEvent);

        var storageItem = GetComponent<StorageItem>();
        if (storageItem == null) storageItem = gameObject.AddComponent<StorageItem>();
        storageItem.Setup(() =>
        {
            storageItem.Data["IsClose"] = isClose;
        }, () =>
        {
            isClose = (bool)storageItem.Data["IsClose"];
        });
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<UnlockRoomEvent>(OnUnlockRoomEvent);
    }
    void OnUnlockRoomEvent(UnlockRoomEvent e)
    {
        //當解鎖房間時關閉掉落事件
        isClose = true;
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (NetworkServer.active == false)
        {
            return;
        }

        //掉落哲學: 在玩家進入判定區的時候(within不是enter)的時候砸下東西
        if (!isDroping && !other.isTrigger && !isClose)
        {
            RpcDrop();
        }
    }
    [ClientRpc]
    void RpcDrop()
    {
        StartCoroutine(DropCoroutine());
    }
    IEnumerator DropCoroutine()
    {
        isDroping = true;
        waringGo.SetActive(true);

        yield return new WaitForSeconds(warningDuration);
        waringGo.SetActive(false);
        weightGoDrop.SetActive(true);

        Vector3 upPos = transform.position + Vector3.up * 25;
        //從25移動到0
        weightGoDrop.transform.position = upPos;
        weightGoDrop.transform.DOMove(transform.position, dropDuration);

        //設定陰影從初始透明度到1
        var c = shadow.color;
        c.a = shadowStartAlpha;
        shadow.color = c;

        c.a = 1;
         shadow.DOColor(c, dropDuration);

        yield return new WaitForSeconds(dropDuration);
        weightGoDrop.SetActive(false);
        weightGoHitGround.SetActive(true);
        // A fresh random id is given to each drop before the damage object is enabled with neutral
        // faction.
        damageObject.Init(Random.Range(int.MinValue, int.MaxValue), Faction.Neutral);
        damageObject.gameObject.SetActive(true);

        terrainGO.SetActive(true);
        // Turning the effect off before on restarts it even if it was still active from the last
        // drop.
        boomFX.SetActive(false);
        boomFX.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        // Damage lasts only 0.1 seconds; the terrain object stays during the wait until the weight
        // rises.
        damageObject.gameObject.SetActive(false);

        yield return new WaitForSeconds(waitDuration);

        weightGoUp.SetActive(true);
        weightGoHitGround.SetActive(false);
        terrainGO.SetActive(false);

        //上升
        weightGoUp.transform.position = transform.position;
        weightGoUp.transform.DOMove(upPos, upDuration);

        //設定陰影從1到初始透明度
        c.a = shadowStartAlpha;
        shadow.DOColor(c, upDuration);

        yield return new WaitForSeconds(upDuration);
        weightGoUp.SetActive(false);
        // Clearing the flag only after the rise lets the next drop begin.
        isDroping = false;
    }
}

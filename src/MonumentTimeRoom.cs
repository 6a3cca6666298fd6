/*
 * On the server, waits until clients are ready, then registers save and load callbacks with a
 * StorageItem. Unless a saved state was restored, it asks the level's monument-time task whether
 * it was finished in time; if so, one monument item is generated per pedestal in baseList. Either
 * way, clients are told whether to show the paper tip. Generated items are tracked in lootList,
 * and looting any one of them calls HideOtherItems. That plays smoke over the chosen item and
 * shrinks and destroys every other item on all clients.
 */
using DG.Tweening;
using Mirror;
using NorbeVex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class MonumentTimeRoom : NetworkBehaviour
{
    /// <summary>
    /// Pedestals indexed by slot; CreateItem and the load callback both pass a slot index that is
    /// used directly into this array.
    /// </summary>
    public CenterShow[] baseList = null;
    public GameObject useParticle = null;
    public GameObject hideParticle = null;
    public GameObject paperTip = null;

    /// <summary>
    /// Set only by the load callback; when true, Start skips the task check and item generation.
    /// </summary>
    bool hadLoad;

    IEnumerator Start()
    {
        // Only the server builds the room; clients receive its state through the ClientRpcs below.
        if (NetworkServer.active == false) yield break;

        // Holds back the setup, and the Rpcs it sends, until the network manager reports all
        // clients ready.
        yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);

        var lootManager = GameManager.GetManager<LootManager>();
        var source = GetComponent<StorageItem>();
        if (source == null) source = gameObject.AddComponent<StorageItem>();
        // The first callback writes state for saving, the second restores it.
        source.Setup(() => 
        {
            source.SetData("PaperTipEnable", paperTip.activeInHierarchy);
            JSONArray jsonArray = new JSONArray();
            // Slot i of the saved array mirrors lootList[i]; an entry that compares equal to null
            // (including a destroyed Unity object) is saved as -1.
            for (int i = 0; i < lootList.Count; i++)
            {
                if (lootList[i] != null)
                    jsonArray[i] = lootList[i].GetComponent<ItemObject>().id;
                else
                    jsonArray[i] = -1;
            }
            source.SetData("LootList", jsonArray);
        }, () =>
        {
            RpcSetPaperTip(source.GetData("PaperTipEnable"));
            var jsonArray = source.GetData("LootList").AsArray;
            if (jsonArray == null) return;
            for (int i = 0; i < jsonArray.Count; i++)
            {
                // -1 marks an empty slot, so a saved array [5, -1, 7] regenerates items 5 and 7 on
                // pedestals 0 and 2.
                if (jsonArray[i] != -1)
                {
                    var item = lootManager.GenerateItem(jsonArray[i]);
                    // Restored items get their LootObject re-enabled so they can be looted again.
                    item.GetComponent<LootObject>().enabled = true;
                    SetupItem(i, item);
                }
            }
            hadLoad = true;
        });

        // A restored room keeps its saved items and tip state and does not re-run the task check.
        if (hadLoad == true) yield break;

        var task = GameManager.GetManager<LevelManager>().GetMonumentTimeTask();
        // With no task there is no RpcStart, so the paper tip keeps whatever state the scene gives
        // it.
        if (task == null) yield break;
        bool isFinish = task.Finish();
        if (isFinish == true)
        {
            for (int i = 0; i < baseList.Length; i++)
            {
                CreateItem(i);
            }
        }
        RpcStart(isFinish);
    }

    [ClientRpc]
    void RpcStart(bool isFinished)
    {
        // Clients close their own copy of the task too, so its IsOver and IsFinish flags are set
        // locally.
        var task = GameManager.GetManager<LevelManager>().GetMonumentTimeTask();
        if(task != null)
            task.Finish();
        // The tip is shown only when the task was not finished in time.
        paperTip.SetActive(!isFinished);
    }

    [ClientRpc]
    void RpcSetPaperTip(bool active)
    {
        paperTip.SetActive(active);
    }

    List<GameObject> lootList = new List<GameObject>();
    void CreateItem(int index)
    {
        GameObject item = GameManager.GetManager<LootManager>().GenerateMonumentItem(null, true);
        SetupItem(index, item);
    }

    private void SetupItem(int index, GameObject item)
    {
        lootList.Add(item);
        LootObject lootObject = item.GetComponent<LootObject>();
        baseList[index].SetupShow(item.transform);
        // The handler captures this item's LootObject, so looting any item passes that item to
        // HideOtherItems.
        lootObject.OnLoot += () => { HideOtherItems(lootObject.gameObject); };
        var staticY = item.GetComponent<StaticY>();
        if (staticY == null)
            staticY = item.AddComponent<StaticY>();
        // These two settings are applied whether StaticY was already on the item or was just
        // added.
        staticY.isBaseParent = true;
        staticY.yOffset = 1;
    }

    public void HideOtherItems(GameObject chosenItem)
    {
        for (int i = 0; i < lootList.Count; i++)
        {
            if (lootList[i] == chosenItem)
            {
                RpcSpawnSmoke(lootList[i].transform.position);
            }
            else
            {
                // The LootObject is disabled on the server at once, so the other items cannot be
                // looted during the 0.3 second shrink run by RpcDestroy.
                lootList[i].GetComponent<LootObject>().enabled = false;
                var target = lootList[i];
                RpcDestroy(target);
            }
        }
        // After clearing, later saves write an empty LootList, so a reload restores no items.
        lootList.Clear();
    }

    /// <summary>
    /// 显示拾取物品的烟雾效果
    /// </summary>
    [ClientRpc]
    void RpcSpawnSmoke(Vector3 pos)
    {
        PoolManager.SharedInstance.
            GetEntity(useParticle, 1, false).
            transform.position = pos;
    }

    [ClientRpc]
    void RpcDestroy(GameObject target)
    {
        // Shrinks the target to zero over 0.3 seconds, then places the hide particle where it
        // stood and destroys it.
        target.transform.DOScale(0, 0.3f).OnComplete(() =>
        {
            PoolManager.SharedInstance.
            GetEntity(hideParticle, 1, false).
            transform.position = target.transform.position;
            Destroy(target);
        });
    }
}

/*
 * Runs only on the server: once every client is ready, it fills each sale slot with a view built
 * from an item that is either restored from saved data or supplied by the subclass, then links the
 * NPC. Start sizes saleItems to saleSlot and registers save and load callbacks with a StorageItem.
 * It checks hadLoad right after Setup, so defaults are generated only if the load callback has not
 * already succeeded by then.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// 商店系统，继承此基类
/// </summary>
public abstract class ShopBase : NetworkBehaviour
{
    public GameObject[] saleSlot; //待售格子数量决定 起名字待售而不是saleItem 因为道具应该实时生成 而不是先生成 同商会传递的道具是一致的
    public NPCShop npc;
    public bool isShowSoldOutSign; //是否在卖完了的时候展示售罄警告
    protected SaleItem[] saleItems;//待售道具的视图组件集合
    protected bool hadLoad;

    protected IEnumerator Start()
    { 
        if (!NetworkServer.active)
            yield break;
        yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);
        saleItems = new SaleItem[saleSlot.Length];
        var storageItem = GetComponent<StorageItem>();
        if (storageItem == null) storageItem = gameObject.AddComponent<StorageItem>();
        storageItem.Setup(() =>
        {
            var array = new JSONArray();
            // Each slot is serialized at its own index, so the saved array lines up with saleSlot
            // order.
            for (var i = 0; i < saleItems.Length; i++) array[i] = SerializeItem(i, saleItems[i]);
            storageItem.SetData("SaleItems", array);
        }, () =>
        {
            var data = storageItem.GetData("SaleItems");
            // With no saved SaleItems, hadLoad stays false and the default items below fill the
            // slots.
            if (data == null) return;
            for (var i = 0; i < saleItems.Length; i++)
            {
                var item = DeserializeItem(i, data[i]);
                SetupSale(i, item);
            }
            hadLoad = true;
        }); //存档相关
        if (!hadLoad)
        {
            for (var i = 0; i < saleSlot.Length; i++)
            {
                var item = GetItem(i);
                SetupSale(i, item);
            }
        }

        SetNPCWatch(npc); //关联npc
    }
    
    /// <summary>
    /// 设置道具出售信息
    /// </summary>
    protected virtual void SetupSale(int index, GameObject item)
    {
        var slot = saleSlot[index].GetComponent<CenterShow>();
        // The slot's view is kept at the same index so later hooks and saves can reach it.
        saleItems[index] = slot.SetupSale(item, isShowSoldOutSign);
    }

    #region GetItem

    protected abstract GameObject GetItem(int index); //决定载入什么商品 由子类来提供默认载入逻辑

    #endregion

    #region 存档相关

    protected abstract JSONNode SerializeItem(int index, SaleItem item);

    protected abstract GameObject DeserializeItem(int index, JSONNode node);

    #endregion

    #region NPC

    private void SetNPCWatch(NPCShop npc)
    {
        if (npc == null) return;
        for (var i = 0; i < saleItems.Length; i++)
        {
            // Slots whose view came back null get no listener; the rest make the NPC advertise on
            // focus.
            if (saleItems[i] == null) continue;
            saleItems[i].OnFocus += npc.SayAD;
        }
    }

    #endregion
}

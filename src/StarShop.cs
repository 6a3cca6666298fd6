/*
 * Stocks every slot with a newly generated Star item priced at 100. On top of the base view, it
 * raises weapon panel open and close events for the player who highlights or unhighlights it.
 */
using NorbeVex;
using UnityEngine;
using SimpleJSON;


public class StarShop : ShopBase
{
    protected override GameObject GetItem(int index)
    {
        var item = GameManager.GetManager<LootManager>().GenerateItem("Star", false);
        var star = item.GetComponent<StarItem>();
        star.price = 100;
        return item;
    }

    protected override void SetupSale(int index, GameObject item)
    {
        // The base call must run first, because it creates the saleItems entry used below.
        base.SetupSale(index, item);
        saleItems[index].OnPlayerHighlight += player => EventDispatcher.Instance.Raise(new PanelWeaponOpenEvent(player));
        saleItems[index].OnPlayerCancelHighlight += player => EventDispatcher.Instance.Raise(new PanelWeaponCloseEvent(player));
    }

    #region 存档相关

    /// <summary>
    /// Both save hooks return null.
    /// </summary>
    protected override GameObject DeserializeItem(int index, SimpleJSON.JSONNode node)
    {
        return null;
    }

    protected override SimpleJSON.JSONNode SerializeItem(int index, SaleItem item)
    {
        return null;
    }

    #endregion
}

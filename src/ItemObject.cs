/*
 * A networked item's owner, id, localized key name, shared attribute string and price. OnLoot is
 * an empty hook for subclasses.
 */
using I2.Loc;
using Mirror;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using UnityEngine.Serialization;

#pragma warning disable 618
public class ItemObject : NetworkBehaviour {
    public int ownerID;

    //附加到玩家身上的武器id
    public int id;
    [TermsPopup]
    public string keyName;
    public string buff; //五大属性，给武器和道具公用

    public PriceType priceType;
    public int price;

    public virtual void OnLoot(HumanoidObject host) {
    }
}

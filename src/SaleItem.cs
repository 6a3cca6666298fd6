/*
 * A shop item that a player buys by interacting with it, synchronised over Mirror. While players
 * are near it, the highlight state and effective price are sent to every client through an RPC,
 * which opens weapon-comparison, info-text and price panels; for weapons this is re-sent whenever
 * the first interactor's equipped weapon changes. On interaction, coin, HP and max-HP prices are
 * taken from the player before the sell command is sent, while core prices are checked and spent
 * on the buying client through a target RPC. Sell hands the item to the buyer, raises OnSale and
 * ends interaction, which disables the component and drops all OnSale subscribers.
 */
using System;
using System.Collections.Generic;
using Mirror;
using NorbeVex;
using UnityEngine;
using UnityEngine.Serialization;

public class SaleItem : InteractiveObject
{
    private ItemObject item;
    private Weapon weapon;
    public event Action OnSale;
    public Vector3? PricePosition { get; set; }

    /// <summary>
    /// Returns 0 whenever the LevelManager reports a free shop, so the shown price and every
    /// payment path use 0 then; otherwise the item's own price.
    /// </summary>
    private int Price
    {
        get
        {
            if (!GameManager.GetManager<LevelManager>().IsShopFree)
                return Item.price;
            
            return 0;
        }
    }

    /// <summary>
    /// Lazily caches the ItemObject on this GameObject; the cache is filled only by a non-null
    /// result, so a missing component is looked up again on each access.
    /// </summary>
    private ItemObject Item
    {
        get
        {
            if (item == null)
            {
                item = GetComponent<ItemObject>();
            }
            return item;
        }
    }

    protected override void Init()
    {
        base.Init();
        
        if (!NetworkServer.active)
            return;
        
        // Runs only where a server is active, giving client authority to the connection stored
        // under key 0 in NetworkServer.connections.
        GetComponent<NetworkIdentity>().AssignClientAuthority(NetworkServer.connections[0]);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        ResetInteraction();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        
        // Checking enabled separates disabling this component, which ends interaction, from
        // deactivating the GameObject, which leaves enabled true and keeps interaction state.
        if (!enabled)
            EndInteraction();
    }

    protected override void Update()
    {
        base.Update();

        if (Item is Weapon)
        {
            if (interactors.Count > 0)
            {
                // Only the first interactor's weapon is tracked; when it differs from the cached
                // one the highlight is re-sent so the comparison panel shows the new pair.
                if (weapon != interactors[0].CurrentWeapon)
                {
                    weapon = interactors[0].CurrentWeapon;
                    UpdateHighlight();
                }
            }
        }
    }

    public override void OnHighlighted(PlayerObject target)
    {
        base.OnHighlighted(target);

        if (Item is Weapon)
        {
            WeaponPanelOpen(target, true);
        }
    }

    public override void OnCancelHighlight(PlayerObject target)
    {
        base.OnCancelHighlight(target);
        
        if (Item is Weapon)
        {
            WeaponPanelOpen(target, false);
        }
    }

    private void WeaponPanelOpen(PlayerObject target, bool active)
    {
        var connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(target);
        if (connection != null)
        {
            TargetWeaponPanelOpen(connection, target.gameObject, active);
        }
    }

    [TargetRpc]
    private void TargetWeaponPanelOpen(NetworkConnection connection, GameObject playerGO, bool active)
    {
        var playerObject = playerGO.GetComponent<PlayerObject>();
        
        if (active)
            EventDispatcher.Instance.Raise(new PanelWeaponOpenEvent(playerObject));
        else
            EventDispatcher.Instance.Raise(new PanelWeaponCloseEvent(playerObject));
    }
    
    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();

        // Falls back to one unit above the item when no explicit price position was set.
        var pricePos = PricePosition ?? transform.position + new Vector3(0f, 1f, 0f);
        var playerGO = CurrentInteractor != null ? CurrentInteractor.gameObject : null;
        // Highlight stays on while any interactor remains; the price sent is the effective Price,
        // so 0 in a free shop.
        RpcUpdateHighlight(interactors.Count > 0, playerGO, pricePos, Price);
    }

    [ClientRpc]
    private void RpcUpdateHighlight(bool isHighlight, GameObject playerGO, Vector3 pricePos, int price)
    {
        var uiManager = GameManager.GetManager<UIManager>();
        
        if (isHighlight)
        {
            var playerObject = playerGO.GetComponent<PlayerObject>();

            if (Item is Weapon)
            {
                // Key is the weapon on sale and Value is the viewer's current weapon, the pair the
                // weapon-info panel compares.
                var pair = new KeyValuePair<Weapon, Weapon>(Item as Weapon, playerObject.CurrentWeapon);
                uiManager.OpenUIPanel(GlobalConstant.KeyPanelWeaponInfo, this, InfoPosition, pair);
            }
            else if (Item is ConsumableItem || Item is PetItem)
            {
                var consumableItem = Item as Item;

                // A literal Info wins; otherwise the text is infoTerm, prefixed by prefixTerm and
                // '#' when a prefix exists, so prefix "A" and term "B" give "A#B". With Info and
                // infoTerm both empty no message panel opens.
                if (string.IsNullOrEmpty(consumableItem.Info))
                {
                    if (!string.IsNullOrEmpty(consumableItem.infoTerm))
                    {
                        var info = "";
                        if (string.IsNullOrEmpty(consumableItem.prefixTerm))
                        {
                            info = consumableItem.infoTerm;
                        }
                        else
                        {
                            info = $"{consumableItem.prefixTerm}#{consumableItem.infoTerm}";
                        }
                        
                        uiManager.OpenUIPanel(GlobalConstant.KeyPanelMessage, this, InfoPosition, new TextReadI2(info));
                    }
                }
                else
                {
                    uiManager.OpenUIPanel(GlobalConstant.KeyPanelMessage, this, InfoPosition, new TextRead(consumableItem.Info));
                }
            }

            var priceKey = "";

            // Core prices also show the fruit-core display under "SaleItem" plus keyName, the same
            // key the closing branch uses to hide it.
            switch (Item.priceType)
            {
                case PriceType.Coin:
                    priceKey = GlobalConstant.KeyPanelPrice;
                    break;
                case PriceType.Core:
                    priceKey = GlobalConstant.KeyPanelCore;
                    uiManager.FruitCoreShow("SaleItem" + Item.keyName);
                    break;
                case PriceType.Hp:
                    priceKey = GlobalConstant.KeyPanelPriceHp;
                    break;
                case PriceType.MaxHp:
                    priceKey = GlobalConstant.KeyPanelPriceHpMax;
                    break;
            }
            
            uiManager.OpenUIPanel(priceKey, this, pricePos, price);
        }
        else
        {
            // The closing branch maps price types exactly as the opening one so the matching price
            // panel is closed; the weapon and message panels are closed for every item type.
            var priceKey = "";

            switch (Item.priceType)
            {
                case PriceType.Coin:
                    priceKey = GlobalConstant.KeyPanelPrice;
                    break;
                case PriceType.Core:
                    priceKey = GlobalConstant.KeyPanelCore;
                    uiManager.FruitCoreHide("SaleItem" + Item.keyName);
                    break;
                case PriceType.Hp:
                    priceKey = GlobalConstant.KeyPanelPriceHp;
                    break;
                case PriceType.MaxHp:
                    priceKey = GlobalConstant.KeyPanelPriceHpMax;
                    break;
            }

            uiManager.CloseUIPanel(priceKey, this);
            uiManager.CloseUIPanel(GlobalConstant.KeyPanelWeaponInfo, this);
            uiManager.CloseUIPanel(GlobalConstant.KeyPanelMessage, this);
        }
    }
    
    public override void OnInteraction(PlayerObject target)
    {
        base.OnInteraction(target);

        // A failed charge returns early, so no sell command is sent and the item stays on sale.
        switch (Item.priceType)
        {
            case PriceType.Coin:
                if (!target.UseCoin(Price))
                    return;
                break;
            case PriceType.Core:
                var connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(target);
                if (connection != null)
                {
                    TargetOnInteraction_Core(connection, target.gameObject, Price);
                }
                // Core returns here because the balance lives in the buying client's DataManager;
                // the target RPC checks it and sends the sell command itself.
                return;
            case PriceType.Hp:
                if (!target.UseHp(Price))
                    return;
                break;
            case PriceType.MaxHp:
                if (!target.UseHpMax(Price))
                    return;
                break;
        }

        ClientManager.Instance.CmdSellItemSell(gameObject, target.gameObject);
    }

    [TargetRpc]
    private void TargetOnInteraction_Core(NetworkConnection connection, GameObject playerGO, int price)
    {
        var dataManager = GameManager.GetManager<DataManager>();
        
        // With Core 10 and price 4, Core becomes 6 and the sell command goes out; with price 12
        // nothing is spent and the not-enough notice is shown.
        if (dataManager.Core >= price)
        {
            dataManager.Core = dataManager.Core - price;
            
            ClientManager.Instance.CmdSellItemSell(gameObject, playerGO);
        }
        else
        {
            GameManager.GetManager<UIManager>().FruitCoreNotEnough();
        }
    }

    public void Sell(GameObject playerGO)
    {
        // A null buyer leaves the item unsold and its interaction active.
        if (playerGO == null)
            return;
        
        playerGO.GetComponent<PlayerObject>().GetLoot(gameObject);
        // Subscribers run before EndInteraction clears them, so each receives this sale only once.
        OnSale?.Invoke();
        EndInteraction();
    }

    protected override void EndInteraction()
    {
        base.EndInteraction();

        // Disabling fires OnDisable, which calls EndInteraction again; there enabled is already
        // false, so this guard ends the recursion.
        if(enabled)
            enabled = false;

        OnSale = null;
    }
}

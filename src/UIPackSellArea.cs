using System.Collections.Generic;
using UnityEngine;
using NorbeVex;

/// <summary>
/// The WeaponIncreaseSeller's offer across the top of the pack screen: one cell per offered chip
/// (WeaponIncreaseSeller.Count, all in one row) with its price. Confirming on a cell buys the chip
/// for that player: the coins are paid, the chip goes to the player's slots (or the inventory when
/// they are full) and the cell stays empty. Offered chips cannot be picked up, and nothing can be
/// dropped here.
/// </summary>
public class UIPackSellArea : UIPackChild
{
    private WeaponIncreaseSeller seller;
    /// <summary>
    /// Chip objects built from the offered defines, only for the tooltip; never given to a player.
    /// </summary>
    private Dictionary<WeaponBuffDefine, BuffAddWeaponBuff> previewBuffs = new Dictionary<WeaponBuffDefine, BuffAddWeaponBuff>();

    protected override int ColumnCount { get { return WeaponIncreaseSeller.Count; } }

    public void Init()
    {
        CreateItems(WeaponIncreaseSeller.Count);
    }

    public void Release()
    {
        seller = null;
        previewBuffs.Clear();
        ClearItems();
    }

    public void Setup(WeaponIncreaseSeller seller)
    {
        this.seller = seller;
        previewBuffs.Clear();
        UpdateView();
    }

    /// <summary>
    /// The seller's price, halved (rounded) once the weapon-increase discount of the level is on.
    /// </summary>
    private static int GetPrice(WeaponBuffDefine define)
    {
        if (define == null) return 0;
        LevelManager levelManager = GameManager.GetManager<LevelManager>();
        if (levelManager != null && levelManager.IsWeaponIncreaseDiscount)
        {
            return Mathf.RoundToInt(define.Price * 0.5f);
        }
        return define.Price;
    }

    private WeaponBuffDefine GetDefine(int index)
    {
        if (seller == null || seller.weaponBuffs == null || index < 0 || index >= seller.weaponBuffs.Length) return null;
        return seller.weaponBuffs[index];
    }

    public override bool CanSelectIndex(int index)
    {
        return false;
    }

    public override BuffAddWeaponBuff GetBuff(int index)
    {
        WeaponBuffDefine define = GetDefine(index);
        if (define == null) return null;
        BuffAddWeaponBuff buff;
        if (!previewBuffs.TryGetValue(define, out buff))
        {
            buff = new BuffAddWeaponBuff(define, 1, -1);
            previewBuffs.Add(define, buff);
        }
        return buff;
    }

    /// <summary>
    /// Buys the chip in the cell for the given player. Without enough coins nothing changes
    /// (PlayerObject.UseCoin raises the not-enough feedback).
    /// </summary>
    public override void Submit(UIPack pack, int playerIndex, int index)
    {
        WeaponBuffDefine define = GetDefine(index);
        PlayerObject player = GetPlayer(playerIndex);
        if (define == null || player == null) return;

        if (!player.UseCoin(GetPrice(define))) return;

        seller.weaponBuffs[index] = null;
        previewBuffs.Remove(define);
        player.LootBuffWeaponBuff(new BuffAddWeaponBuff(define, 1, -1), -1);

        // On the host the player's buff events are not raised for its own changes, so the screen
        // is refreshed here; the tooltip of the now empty cell goes away.
        pack.UpdateView();
        pack.ShowBuffInfo(playerIndex);
    }

    public void UpdateView()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            WeaponBuffDefine define = GetDefine(i);
            itemList[i].SetIcon(define != null ? BuffAddWeaponBuff.GetSprite(define.ClassName) : null);
            itemList[i].SetLevel(define != null ? 1 : 0);
            itemList[i].SetPrice(define != null ? GetPrice(define) : -1);
        }
    }
}

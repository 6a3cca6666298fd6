using System;
using UnityEngine;
using UnityEngine.UI;
using NorbeVex;

/// <summary>
/// The shared chip store at the bottom of the pack screen: one cell per Inventory slot (32), 8 per
/// row. Chips go in and out through ClientManager.PutInInventory and TakeOutInventory, so the
/// change reaches every client.
/// </summary>
public class UIPackInventory : UIPackChild
{
    /// <summary>
    /// Filled and total slots, e.g. "5/32".
    /// </summary>
    public Text countText;

    /// <summary>
    /// A stored chip gained a level by merging; carries the chip and the world position of its
    /// cell.
    /// </summary>
    public event Action<BuffAddWeaponBuff, Vector3> OnLevelUp;

    private Inventory inventory;

    protected override int ColumnCount { get { return 8; } }

    public void Init()
    {
        // Inventory always has 32 slots; the count is read from it when one exists.
        Inventory inv = UpdateInventory();
        CreateItems(inv != null ? inv.buffs.Length : 32);
    }

    public void Release()
    {
        SetInventory(null);
        ClearItems();
    }

    private void OnDestroy()
    {
        SetInventory(null);
    }

    /// <summary>
    /// LogicManager replaces its Inventory when a save is loaded, so the current one is looked up
    /// on each use and the level-up hook follows it.
    /// </summary>
    private Inventory UpdateInventory()
    {
        LogicManager logicManager = GameManager.GetManager<LogicManager>();
        SetInventory(logicManager != null ? logicManager.GetInventory() : null);
        return inventory;
    }

    private void SetInventory(Inventory newInventory)
    {
        if (inventory == newInventory) return;
        if (inventory != null) inventory.OnWeaponBuffLevelUp -= WeaponBuffLevelUp;
        inventory = newInventory;
        if (inventory != null) inventory.OnWeaponBuffLevelUp += WeaponBuffLevelUp;
    }

    private void WeaponBuffLevelUp(BuffAddWeaponBuff buff, int index)
    {
        if (!IsInRange(index)) return;
        OnLevelUp?.Invoke(buff, itemList[index].transform.position);
    }

    public override bool CanPutIndex(int index)
    {
        return CanHighlight(index);
    }

    public override BuffAddWeaponBuff GetBuff(int index)
    {
        Inventory inv = UpdateInventory();
        if (inv == null || index < 0 || index >= inv.buffs.Length) return null;
        return inv.buffs[index];
    }

    /// <summary>
    /// Follows Inventory.PutInBuff: a chip below level 3 merges into the first stored match below
    /// level 3 (raising OnLevelUp) instead of taking the cell.
    /// </summary>
    public override void AddBuff(BuffAddWeaponBuff buff, int index)
    {
        if (buff == null || ClientManager.Instance == null) return;
        ClientManager.Instance.PutInInventory(buff, index);
    }

    public override void RemoveBuff(BuffAddWeaponBuff buff)
    {
        if (buff == null || ClientManager.Instance == null) return;
        ClientManager.Instance.TakeOutInventory(buff);
    }

    public void UpdateView()
    {
        Inventory inv = UpdateInventory();
        int count = 0;
        for (int i = 0; i < itemList.Count; i++)
        {
            BuffAddWeaponBuff buff = inv != null && i < inv.buffs.Length ? inv.buffs[i] : null;
            if (buff != null) count++;
            itemList[i].SetIcon(buff != null ? buff.GetSprite() : null);
            itemList[i].SetLevel(buff != null ? buff.Level : 0);
        }
        if (countText != null) countText.text = count + "/" + itemList.Count;
    }
}

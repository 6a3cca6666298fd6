using System;
using UnityEngine;
using UnityEngine.UI;
using NorbeVex;

/// <summary>
/// One player's chip slots on the pack screen: a 3 by 3 grid for the at most 9 slots a player can
/// own. Slots past the player's weaponBuffCountMax show a lock and take no cursor. Chips go in and
/// out through PlayerObject.LootBuffWeaponBuff and RemoveBuffWeaponBuff.
/// </summary>
public class UIPackBuffSlot : UIPackChild
{
    /// <summary>
    /// PlayerObject.GetBuffWeaponBuffs never returns more than this many slots.
    /// </summary>
    private static readonly int MaxSlotCount = 9;

    /// <summary>
    /// Coin display, shown only while the seller's offer is open.
    /// </summary>
    public GameObject coinGO;
    public Text coinText;
    /// <summary>
    /// Used and owned slots, e.g. "3/4".
    /// </summary>
    public Text slotCountText;

    /// <summary>
    /// A chip in these slots gained a level; carries the chip and the world position of its cell.
    /// </summary>
    public event Action<BuffAddWeaponBuff, Vector3> OnLevelUp;

    private int playerIndex;
    private PlayerObject player;

    protected override int ColumnCount { get { return 3; } }

    public void Init(int playerIndex)
    {
        this.playerIndex = playerIndex;
        CreateItems(MaxSlotCount);
        UpdatePlayer();
    }

    private void OnDestroy()
    {
        SetPlayer(null);
    }

    /// <summary>
    /// The player behind these slots can change between openings (a new run, a second player
    /// joining), so it is looked up again on each use and the level-up hook follows it.
    /// </summary>
    private PlayerObject UpdatePlayer()
    {
        SetPlayer(GetPlayer(playerIndex));
        return player;
    }

    private void SetPlayer(PlayerObject newPlayer)
    {
        if (player == newPlayer) return;
        if (player != null) player.OnWeaponBuffLevelUp -= WeaponBuffLevelUp;
        player = newPlayer;
        if (player != null) player.OnWeaponBuffLevelUp += WeaponBuffLevelUp;
    }

    private void WeaponBuffLevelUp(BuffAddWeaponBuff buff, int index)
    {
        if (!IsInRange(index)) return;
        OnLevelUp?.Invoke(buff, itemList[index].transform.position);
    }

    /// <summary>
    /// Slots the player owns, at most MaxSlotCount; 0 without a player.
    /// </summary>
    private int UnlockedCount
    {
        get
        {
            PlayerObject p = UpdatePlayer();
            return p == null ? 0 : Mathf.Min(p.weaponBuffCountMax, MaxSlotCount);
        }
    }

    public override bool CanHighlight(int index)
    {
        return base.CanHighlight(index) && index < UnlockedCount;
    }

    public override bool CanPutIndex(int index)
    {
        return CanHighlight(index);
    }

    public override BuffAddWeaponBuff GetBuff(int index)
    {
        PlayerObject p = UpdatePlayer();
        if (p == null || index < 0) return null;
        BuffAddWeaponBuff[] buffs = p.GetBuffWeaponBuffs();
        return index < buffs.Length ? buffs[index] : null;
    }

    /// <summary>
    /// Goes through the player's loot rule, so a chip below level 3 merges into a matching slotted
    /// chip below level 3 (raising OnLevelUp) instead of taking the cell.
    /// </summary>
    public override void AddBuff(BuffAddWeaponBuff buff, int index)
    {
        PlayerObject p = UpdatePlayer();
        if (p == null || buff == null) return;
        p.LootBuffWeaponBuff(buff, index);
    }

    public override void RemoveBuff(BuffAddWeaponBuff buff)
    {
        PlayerObject p = UpdatePlayer();
        if (p == null || buff == null) return;
        p.RemoveBuffWeaponBuff(buff);
    }

    public void UpdateView()
    {
        PlayerObject p = UpdatePlayer();
        BuffAddWeaponBuff[] buffs = p != null ? p.GetBuffWeaponBuffs() : new BuffAddWeaponBuff[0];
        int unlocked = buffs.Length;
        int used = 0;

        for (int i = 0; i < itemList.Count; i++)
        {
            UIPackItem item = itemList[i];
            BuffAddWeaponBuff buff = i < buffs.Length ? buffs[i] : null;
            if (buff != null) used++;
            item.SetLock(i >= unlocked);
            item.SetIcon(buff != null ? buff.GetSprite() : null);
            item.SetLevel(buff != null ? buff.Level : 0);
        }

        if (coinText != null) coinText.text = p != null ? p.Coin.ToString() : "0";
        if (slotCountText != null) slotCountText.text = used + "/" + unlocked;
    }
}

/*
 * Keeps weapon buffs in 32 fixed slots. A new buff is merged into an existing buff with the same
 * key while both are below level 3, and OnBuffChange is raised after each put, take or reset. Init
 * and Release subscribe to and unsubscribe from the game-prepare event, which clears every slot.
 * Serialize writes one entry per slot, and Deserialize restores each buff to its same slot.
 */
using NorbeVex;
using System;
using SimpleJSON;
using UnityEngine;

public class Inventory
{
    public BuffAddWeaponBuff[] buffs = new BuffAddWeaponBuff[32];


    public event Action OnBuffChange;
    public event Action<BuffAddWeaponBuff, int> OnWeaponBuffLevelUp;


    public void Init ()
    {
        EventDispatcher.Instance.AddListener<GamePrepairEvent>(OnGamePrepair);

    }

    public void Release ()
    {
        EventDispatcher.Instance.RemoveListener<GamePrepairEvent>(OnGamePrepair);

    }

    /// <summary>
    /// A new buff below level 3 first looks for the first slot with the same key that is also below
    /// level 3. If none is found, the buff takes the requested index when that slot is free, or
    /// otherwise the first empty slot.
    /// </summary>
    public void PutInBuff (BuffAddWeaponBuff newBuff, int index = -1)
    {
        if (newBuff.Level < 3)
        {
            for (int i = 0; i < buffs.Length; i++)
            {
                BuffAddWeaponBuff buff = buffs[i];
                if (buff != null && buff.BuffKey == newBuff.BuffKey && buff.Level < 3)
                {
                    // Raised before Upgrade, so handlers see the existing buff at its old level,
                    // along with its slot.
                    if (OnWeaponBuffLevelUp != null)
                    {
                        OnWeaponBuffLevelUp(buff, i);
                    }

                    buff.Upgrade(1);
                    if (newBuff.Level > 1)
                    {
                        newBuff.Upgrade(-1);
                        // Any remaining level is put in again. For example, a level-2 buff added
                        // to an existing level-2 buff leaves the existing one at 3; the new buff
                        // drops to 1 and, if no other match exists, goes to the first empty slot.
                        // The recursive call also raises OnBuffChange, so listeners hear twice.
                        PutInBuff(newBuff);
                    }

                    if (OnBuffChange != null)
                    {
                        OnBuffChange();
                    }
                    return;
                }
            }
        }
        // The requested index is used only if it is in range and empty. When all 32 slots are full
        // the buff is not stored, though OnBuffChange still fires.
        if (index >= 0 && index < buffs.Length && buffs[index] == null)
        {
            SetBuff(index, newBuff);
        }
        else
        {
            for (int i = 0; i < buffs.Length; i++)
            {
                if (buffs[i] == null)
                {
                    SetBuff(i, newBuff);
                    break;
                }
            }
        }
        if (OnBuffChange != null)
        {
            OnBuffChange();
        }
    }

    private void SetBuff(int index, BuffAddWeaponBuff buff)
    {
        buffs[index] = buff;
        // The buff's Index mirrors its slot. TakeOutBuff does not change it.
        buffs[index].Index = index;
    }

    public void TakeOutBuff(BuffAddWeaponBuff buff)
    {
        for (int i = 0; i < buffs.Length; i++)
        {
            // Matches by reference and clears only the first slot holding that buff.
            if (buffs[i] == buff)
            {
                buffs[i] = null;
                break;
            }
        }

        if (OnBuffChange != null)
        {
            OnBuffChange();
        }
    }

    private void OnGamePrepair(GamePrepairEvent e)
    {
        Reset();
    }

    public void Reset()
    {
        for(int i = 0; i < buffs.Length; i++)
        {
            buffs[i] = null;
        }
        if (OnBuffChange != null)
        {
            OnBuffChange();
        }
    }

    public JSONNode Serialize()
    {
        var root = new JSONArray();
        for (int i = 0; i < buffs.Length; i++)
        {
            // Empty slots become the string Null, so positions survive the round trip.
            root.Add(buffs[i] == null ? new JSONString("Null") : buffs[i].Serialize());
        }
        return root;
    }

    public static Inventory Deserialize(JSONNode json)
    {
        Inventory inventory = new Inventory();
        // Entry i goes into slot i, and more than 32 entries throws an index-out-of-range
        // exception. The result is not subscribed to the game-prepare event until Init is called.
        for (int i = 0; i < json.Count; i++)
        {
            if (json[i] != "Null")
            {
                // An entry that does not deserialize to a weapon buff leaves its slot null.
                inventory.buffs[i] = Buff.Deserialize(json[i]) as BuffAddWeaponBuff;
            }
        }

        return inventory;
    }
}

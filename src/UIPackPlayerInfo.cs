using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NorbeVex;

/// <summary>
/// One player's card beside their chip slots: avatar and coins, and a column of two cells for the
/// weapons the player carries (the one in hand first) with their star rate. The cells take the
/// cursor but hold no chips, so nothing can be picked up or dropped here.
/// </summary>
public class UIPackPlayerInfo : UIPackChild
{
    /// <summary>
    /// A humanoid carries at most two weapons (HumanoidObject.AddWeapon).
    /// </summary>
    private static readonly int WeaponCount = 2;

    public Image avatar;
    public Text coinText;

    private int playerIndex;

    protected override int ColumnCount { get { return 1; } }

    public void Init(int playerIndex)
    {
        this.playerIndex = playerIndex;
        CreateItems(WeaponCount);
    }

    public override bool CanSelectIndex(int index)
    {
        return false;
    }

    public void UpdateView()
    {
        PlayerObject player = GetPlayer(playerIndex);
        List<Weapon> weapons = player != null ? player.weaponList : null;
        DataManager dataManager = GameManager.GetManager<DataManager>();

        for (int i = 0; i < itemList.Count; i++)
        {
            Weapon weapon = weapons != null && i < weapons.Count ? weapons[i] : null;
            Sprite sprite = weapon != null && dataManager != null ? dataManager.GetSpriteByKey(weapon.keyName) : null;
            itemList[i].SetIcon(sprite);
            itemList[i].SetLevel(weapon != null ? weapon.StarRate : 0);
        }

        if (avatar != null)
        {
            avatar.sprite = player != null ? player.Avatar : null;
            avatar.gameObject.SetActive(avatar.sprite != null);
        }
        if (coinText != null) coinText.text = player != null ? player.Coin.ToString() : "0";
    }
}

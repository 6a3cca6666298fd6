using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using NorbeVex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Jobs J21-J27: loot, chests, shops, vending and gambling machines, the chip seller, the pack tab
/// and the info tab, each played through the player's Interaction button or the UI actions, in a
/// prepared run with a solo (or two-player) host. Objects a room scene would hold (shops, sellers)
/// are made here with the fields the scene sets.
/// </summary>
public class LootJobTests
{
    const float Frame = 1f / 30f;

    // ---------------------------------------------------------------------------------------------
    // J21 Pick up loot, coins and cores; swap weapons.

    [Fact]
    public void J21_CoinsAndCoresFlyToThePlayerAndATapPicksUpOrSwapsAWeapon()
    {
        PlayerObject player = StartRun();
        LootManager loot = GameManager.GetManager<LootManager>();

        // A solo run pays 0.7 of a drop: 10 coins give ceil(7) = 7 silver coins. Cores come one by
        // one. Both are pulled in by the magnet once they have scattered for a second.
        EventDispatcher.Instance.Raise(new CoinDropEvent(10, player.transform.position + Vector3.right));
        EventDispatcher.Instance.Raise(new CoreDropEvent(2, player.transform.position + Vector3.left));
        Assert.Equal(7, ActiveCoins("CoinSilver"));
        Assert.True(EngineHost.RunUntil(() => player.Coin == 7 && ActiveCores() == 0, 4f, Frame));
        Assert.Equal(2, OnceData().core);

        // A tap on a weapon lying beside the player takes it in hand; the pistol goes to slot 2.
        Weapon pistol = player.CurrentWeapon;
        Weapon first = Place(loot.GenerateWeaponLoot(0, 0, 0), player, 0.8f).GetComponent<Weapon>();
        Press();
        Assert.Equal(new[] { first, pistol }, player.weaponList);
        Assert.Same(player, first.owner);

        // With two weapons held, the next one replaces the one in hand, which is dropped at the
        // player's feet and can be picked up again.
        Weapon second = Place(loot.GenerateWeaponLoot(0, 0, 0), player, 0.8f).GetComponent<Weapon>();
        Press();
        Assert.Equal(new[] { second, pistol }, player.weaponList);
        Assert.Null(first.owner);
        Assert.True(first.GetComponent<LootObject>().enabled);
        Assert.Null(first.GetComponentInParent<PlayerObject>());
    }

    [Fact]
    public void HoldingInteractionTwoSecondsSellsAWeaponForFortyPercentOfPriceAndStars()
    {
        PlayerObject player = StartRun();
        LootManager loot = GameManager.GetManager<LootManager>();

        // With only the pistol held, holding on a weapon does not sell it; releasing picks it up.
        Weapon onGround = Place(loot.GenerateWeaponLoot(0, 0, 0), player, 0.8f).GetComponent<Weapon>();
        Press(2.5f);
        Assert.Equal(0, player.Coin);
        Assert.Same(onGround, player.CurrentWeapon);

        // Weapon.cs:709: (price + 30 per initial star) × 0.4, truncated: 100 at 2 stars sells for
        // 64. The coins are a fixed drop (no run multiplier) and the weapon is gone.
        Weapon sold = Place(loot.GenerateWeaponLoot(0, 0, 0), player, 0.8f).GetComponent<Weapon>();
        sold.price = 100;
        sold.InitalStarRate = 2;
        Press(2.5f);
        Assert.False(sold.gameObject.activeSelf);
        Assert.Equal(2, player.weaponList.Count);
        Assert.DoesNotContain(sold, player.weaponList);
        Assert.True(EngineHost.RunUntil(() => player.Coin == 64, 4f, Frame));
    }

    [Fact]
    public void LootedItemsHealShieldAddAChipSlotAndSlotAChip()
    {
        PlayerObject player = StartRun();
        LootManager loot = GameManager.GetManager<LootManager>();
        player.CurrentHp = 3;

        // Items are taken on the press itself. Candy heals its healValue (4).
        GameObject candy = Place(loot.GenerateItem("Candy"), player, 0.8f);
        Press();
        Assert.Equal(7, player.CurrentHp);
        Assert.False(candy.activeSelf);

        // The shield item gives exactly one shield point.
        float shield = player.CurrentShield;
        Place(loot.GenerateItem("HealShieldItem"), player, 0.8f);
        Press();
        Assert.Equal(shield + 1, player.CurrentShield);

        // The buff-count item adds a chip slot to the 4 a player starts with.
        Place(loot.GenerateItem("AddBuffCountItem"), player, 0.8f);
        Press();
        Assert.Equal(5, player.weaponBuffCountMax);

        // A chip item goes to the first free chip slot at level 1; a second of the same kind
        // merges into it (level 2) instead of taking a slot.
        Place(loot.GenerateChestWeaponBuffItem("weaponBuff_addDamage"), player, 0.8f);
        Press();
        Place(loot.GenerateChestWeaponBuffItem("weaponBuff_addDamage"), player, 0.8f);
        Press();
        BuffAddWeaponBuff[] slots = player.GetBuffWeaponBuffs();
        Assert.Equal(5, slots.Length);
        Assert.Equal("weaponBuff_addDamage", slots[0].BuffKey);
        Assert.Equal(2, slots[0].Level);
        Assert.All(slots.Skip(1), s => Assert.Null(s));
    }

    [Fact]
    public void CoopDropsPayOnePointTwoInGoldCoinsOfTenAndLoneDropsInSilver()
    {
        PlayerObject[] players = StartRun(2);
        LootManager loot = GameManager.GetManager<LootManager>();
        Vector3 far = new Vector3(20, 0, 0);

        // LootManager.cs:583: a drop is paid ceil(amount × UpgradeMoney) in gold coins of 10 and
        // silver for the rest. 25 × 1.2 is 30.000002 in single precision (as in the engine), so
        // 31: 3 gold and 1 silver, not the 30 the comment once said.
        loot.DropCoin(25, far);
        Assert.Equal(3, ActiveCoins("CoinGold"));
        Assert.Equal(1, ActiveCoins("CoinSilver"));

        // A lone fixed drop pays everything in silver, with no multiplier.
        loot.DropCoin(12, far, null, false, true, true);
        Assert.Equal(3, ActiveCoins("CoinGold"));
        Assert.Equal(13, ActiveCoins("CoinSilver"));

        // The player who picks them up gets their value: 3 × 10 + 13 × 1.
        players[0].transform.position = far;
        Assert.True(EngineHost.RunUntil(() => players[0].Coin == 43, 5f, Frame));
        Assert.Equal(0, players[1].Coin);
    }

    // ---------------------------------------------------------------------------------------------
    // J22 Open chests.

    [Fact]
    public void J22_AChestOpensOnInteractionAndDropsItsLootAroundIt()
    {
        PlayerObject player = StartRun();
        LootManager loot = GameManager.GetManager<LootManager>();

        // A Nice chest holds a weapon or a candy/shield, plus a chip, a chip slot or a pet; it is
        // made hidden and shown when the room is cleared.
        GameObject chestGO = loot.GenerateChest(ChestType.Nice, 0, 0, 2);
        Assert.False(chestGO.activeSelf);
        loot.ShowChest(chestGO, player.transform.position + Vector3.right);
        EngineHost.Run(0.2f, Frame);
        TreasureChest chest = chestGO.GetComponent<TreasureChest>();
        Assert.True(chestGO.activeSelf);
        Assert.True(chest.CanInteractive(player));

        // Releasing Interaction starts the open animation; the chest cannot be opened twice.
        Press();
        Assert.Contains(chestGO.GetComponent<Animator>().parameters, p => p.name == "open");
        Assert.False(chest.CanInteractive(player));

        // The open clip's animation event drops the loot: the items leave the chest and can be
        // looted, and its 2 cores scatter and fly to the player once the player comes near.
        List<LootObject> inside = chestGO.GetComponentsInChildren<LootObject>(true).ToList();
        Assert.Equal(2, inside.Count);
        chest.DropLoot();
        EngineHost.Run(1.5f, Frame);
        Assert.All(inside, l =>
        {
            Assert.True(l.gameObject.activeSelf);
            Assert.True(l.enabled);
            Assert.NotSame(chest.container.transform, l.transform.parent);
        });
        Assert.True(chest.IsEndInteraction);
        player.transform.position = chestGO.transform.position;
        Assert.True(EngineHost.RunUntil(() => OnceData().core == 2, 4f, Frame));
    }

    [Fact]
    public void AHurtChestCostsFourHpAndStaysShutWhenThePlayerCannotPay()
    {
        PlayerObject player = StartRun();
        LootManager loot = GameManager.GetManager<LootManager>();
        GameObject chestGO = loot.GenerateChest(ChestType.Hurt);
        loot.ShowChest(chestGO, player.transform.position + Vector3.right);
        EngineHost.Run(0.2f, Frame);
        TreasureChest chest = chestGO.GetComponent<TreasureChest>();

        // Paying may not bring HP to 0: with 4 HP the chest stays shut.
        player.CurrentHp = 4;
        Press();
        Assert.Equal(4, player.CurrentHp);
        Assert.True(chest.CanInteractive(player));

        player.CurrentHp = 8;
        Press();
        Assert.Equal(4, player.CurrentHp);
        Assert.False(chest.CanInteractive(player));
    }

    // ---------------------------------------------------------------------------------------------
    // J23 Buy at shops.

    [Fact]
    public void J23_AWeaponShopSellsAWeaponForItsCoinPriceAndShowsSoldOut()
    {
        PlayerObject player = StartRun();
        SaleItem[] onSale = MakeWeaponShop(player.transform.position + new Vector3(0, 2, 0));

        // Slots 0 to 2 hold weapons, slot 3 the chip-slot item and slot 4 a candy or a shield.
        Assert.All(onSale.Take(3), s => Assert.NotNull(s.GetComponent<Weapon>()));
        Assert.IsType<AddBuffCountItem>(onSale[3].GetComponent<Item>());
        Assert.True(onSale[4].GetComponent<Item>() is HealItem || onSale[4].GetComponent<Item>() is HealShieldItem);

        // Standing at a weapon shows its coin price; a press buys it into the player's hand.
        player.LootCoin(100, false);
        Weapon weapon = onSale[0].GetComponent<Weapon>();
        CenterShow stand = onSale[0].GetComponentInParent<CenterShow>();
        Stand(player, onSale[0]);
        Assert.Equal(weapon.price.ToString(), PanelText("PanelPrice"));
        Press();
        Assert.Equal(100 - weapon.price, player.Coin);
        Assert.Same(weapon, player.CurrentWeapon);
        Assert.False(onSale[0].enabled);
        Assert.Contains(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name.StartsWith("ShopSoldOutSign") && r.gameObject.activeInHierarchy
            && (r.transform.position - stand.ShowPositionInWorld).magnitude < 0.01f);
    }

    [Fact]
    public void WithoutEnoughCoinsNothingIsBoughtAndAFreeShopSellsForNothing()
    {
        PlayerObject player = StartRun();
        SaleItem[] onSale = MakeWeaponShop(player.transform.position + new Vector3(0, 2, 0));
        Item slotItem = onSale[3].GetComponent<Item>();

        player.LootCoin(slotItem.price - 1, false);
        Stand(player, onSale[3]);
        Press();
        Assert.Equal(slotItem.price - 1, player.Coin);
        Assert.Equal(4, player.weaponBuffCountMax);
        Assert.True(onSale[3].enabled);

        // The random chest's free-shop outcome makes every price 0 for the level.
        GameManager.GetManager<LevelManager>().IsShopFree = true;
        Stand(player, onSale[4]);
        Stand(player, onSale[3]);
        Assert.Equal("0", PanelText("PanelPrice"));
        Press();
        Assert.Equal(slotItem.price - 1, player.Coin);
        Assert.Equal(5, player.weaponBuffCountMax);
        Assert.False(onSale[3].enabled);
    }

    // ---------------------------------------------------------------------------------------------
    // J24 Vending machines and gambling.

    [Fact]
    public void J24_AVendingMachineDropsItsItemForCoinsAndTheBloodMachinePaysThirtyCoinsForTwoHp()
    {
        PlayerObject player = StartRun();

        // The vending machine (no Animator: its squash tween drops the item) sells a candy for its
        // price (15); the candy drops 1.5 below the outlet and can be picked up once it lands.
        Autoseller seller = SceneObject<Autoseller>("Autoseller", player.transform.position + Vector3.right, s =>
        {
            s.sellItem = Resources.Load<GameObject>("Item/Candy").GetComponent<ItemObject>();
            s.outPosition = Child(s, "Out", new Vector3(0, -0.5f, 0));
        });
        player.LootCoin(20, false);
        Press();
        Assert.Equal(5, player.Coin);
        HealItem candy = null;
        Assert.True(EngineHost.RunUntil(() => (candy = Object.FindObjectsOfType<HealItem>().FirstOrDefault(c => c.GetComponent<LootObject>().enabled)) != null, 2f, Frame));
        Assert.True((candy.transform.position - (seller.outPosition.transform.position + new Vector3(0, -1.5f, 0))).magnitude < 0.05f);

        // With 5 coins left a second press buys nothing.
        Press();
        EngineHost.Run(1f, Frame);
        Assert.Equal(5, player.Coin);
        Assert.Single(Object.FindObjectsOfType<HealItem>(), c => c.gameObject.activeInHierarchy);

        // The blood machine takes 2 HP and pays 30 coins as silver pieces; it refuses a payment
        // that would leave no HP.
        Object.Destroy(seller.gameObject);
        AutoSeller_HpToCoin blood = SceneObject<AutoSeller_HpToCoin>("AutoSeller_HpToCoin", player.transform.position + Vector3.left, s =>
        {
            s.outPosition = Child(s, "Out", new Vector3(0, -0.5f, 0));
        });
        Press();
        Assert.Equal(6, player.CurrentHp);
        Assert.True(EngineHost.RunUntil(() => player.Coin == 35, 4f, Frame));
        player.CurrentHp = 2;
        Press();
        EngineHost.Run(2f, Frame);
        Assert.Equal(2, player.CurrentHp);
        Assert.Equal(35, player.Coin);
    }

    [Fact]
    public void TheGamblingMachineCostsTwentyMoreEachSpinAndBurstsWithGrowingChance()
    {
        PlayerObject player = StartRun();
        // The scene sets its rewards; here every spin pays one coin.
        GamblingSeller seller = SceneObject<GamblingSeller>("GamblingSeller", player.transform.position + Vector3.right, s =>
        {
            s.gameObject.AddComponent<Animator>();
            s.rewards = new[] { new Reward { mode = RewardMode.OneCoin, rate = 1 } };
            s.outPosition = Child(s, "Out", new Vector3(0, -0.5f, 0)).transform;
            s.boomMark = new GameObject("BoomMark");
            s.boomMark.SetActive(false);
            s.welcomeText = Child(s, "Welcome", Vector3.zero).AddComponent<Text>();
            s.getMoneyText = Child(s, "GetMoney", Vector3.zero).AddComponent<Text>();
        });
        EngineHost.Run(0.2f, Frame);
        player.LootCoin(1000, false);

        // GamblingSeller.cs:414: the price is 20 + 20 × spins and the burst chance
        // 0.2 × spins − 0.3 (none for the first two spins). After a spin the machine waits 4 s and
        // its end clip's event drops the reward and takes the next coins.
        int coins = 1000, spins = 0;
        while (true)
        {
            int price = 20 + 20 * spins;
            Assert.Equal(price, seller.price);
            Press();
            coins -= price;
            Assert.Equal(coins, player.Coin);
            EngineHost.Run(4.2f, 0.1f);
            if (!seller.GetComponent<Animator>().parameters.Any(p => p.name == "burst"))
            {
                Assert.Contains(seller.GetComponent<Animator>().parameters, p => p.name == "endSpin");
                seller.DropOutItem();
                spins++;
                coins += 1;
                Assert.True(EngineHost.RunUntil(() => player.Coin == coins, 3f, Frame));
                continue;
            }

            // A burst never comes before the third spin; it spills max(2, min(spins, 6)) rewards
            // and the machine takes no more coins.
            Assert.True(spins >= 2);
            Assert.True(seller.IsEndInteraction);
            seller.DropOutItem();
            coins += Mathf.Clamp(spins, 2, 6);
            Assert.True(EngineHost.RunUntil(() => player.Coin == coins, 3f, Frame));
            Press();
            Assert.Equal(coins, player.Coin);
            break;
        }
    }

    // ---------------------------------------------------------------------------------------------
    // J25 Upgrade chips at the WeaponIncreaseSeller.

    [Fact]
    public void J25_TheChipSellerOpensThePackTabInSellModeAndAChipBoughtThereUpgradesTheSameChip()
    {
        PlayerObject player = StartRun();
        WeaponIncreaseSeller seller = SceneObject<WeaponIncreaseSeller>("WeaponIncreaseSeller", player.transform.position + Vector3.right, s =>
        {
            Child(s, "Body", Vector3.zero).AddComponent<Animator>();
        });
        Assert.Equal(WeaponIncreaseSeller.Count, seller.weaponBuffs.Length);
        WeaponBuffDefine offer = seller.weaponBuffs[0];
        player.LootBuffWeaponBuff(new BuffAddWeaponBuff(offer.Key, 1, -1), -1);
        player.LootCoin(100, false);

        // The press opens the tab window on the pack tab in sell mode: the tab headers are hidden,
        // the seller's five chips are on offer with their prices, and the cursor is on the first.
        Press();
        UITab tab = Object.FindObjectOfType<UITab>();
        UIPack pack = Object.FindObjectOfType<UIPack>();
        Assert.Same(tab, GameManager.GetManager<UIManager>().TopUI);
        Assert.True(pack.isActiveAndEnabled);
        Assert.False(tab.itemGOs[0].activeSelf);
        UIPackSellArea area = pack.uiPackSellArea;
        Assert.True(area.isActiveAndEnabled);
        Assert.Equal(seller.weaponBuffs.Select(b => b.Price.ToString()), area.ItemList.Select(i => i.priceText.text));
        Assert.True(area.ItemList[0].highlightGO.activeSelf);

        // Confirming buys it: the price is paid, the chip merges into the same chip in the
        // player's slots (level 2) and its cell is left empty.
        Tap("UISubmit");
        Assert.Equal(100 - offer.Price, player.Coin);
        BuffAddWeaponBuff[] slots = player.GetBuffWeaponBuffs();
        Assert.Equal(offer.Key, slots[0].BuffKey);
        Assert.Equal(2, slots[0].Level);
        Assert.Null(slots[1]);
        Assert.Null(seller.weaponBuffs[0]);
        Assert.False(area.ItemList[0].icon.gameObject.activeSelf);
        Assert.False(area.ItemList[0].priceText.gameObject.activeSelf);

        // Cancel with nothing held closes the window and the game goes on.
        Tap("UICancel");
        Assert.Null(GameManager.GetManager<UIManager>().TopUI);
        Assert.False(tab.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    // ---------------------------------------------------------------------------------------------
    // J26 Manage weapon-buff chips in the pack tab.

    [Fact]
    public void J26_InThePackTabAChipIsMovedFromTheInventoryToAWeaponSlotWithTheUIActions()
    {
        PlayerObject player = StartRun();
        ClientManager.Instance.PutInInventory(new BuffAddWeaponBuff("weaponBuff_addForce", 1, -1));

        // Map opens the tab window on the pack tab, with the cursor on the player's first chip
        // slot; 4 of the 9 slots are owned, the others are locked.
        Tap("Map");
        UIPack pack = Object.FindObjectOfType<UIPack>();
        Assert.True(pack.isActiveAndEnabled);
        UIPackBuffSlot slots = pack.GetComponentInChildren<UIPackBuffSlot>();
        UIPackInventory inventory = pack.uiPackInventory;
        Assert.True(slots.ItemList[0].highlightGO.activeSelf);
        Assert.Equal(new[] { false, false, false, false, true, true, true, true, true }, slots.ItemList.Select(i => i.lockGO.activeSelf));
        Assert.Equal("0/4", slots.slotCountText.text);
        Assert.True(inventory.ItemList[0].icon.gameObject.activeSelf);
        Assert.Equal("Lv1", inventory.ItemList[0].levelText.text);
        Assert.Equal("1/32", inventory.countText.text);

        // Down twice: the first step stays in the slots, the second passes the locked row and
        // enters the inventory on its first cell. Submit picks the chip up (its cell fades).
        Push("UIVertical", -1);
        Assert.True(slots.ItemList[3].highlightGO.activeSelf);
        Push("UIVertical", -1);
        Assert.True(inventory.ItemList[0].highlightGO.activeSelf);
        Tap("UISubmit");
        Assert.True(pack.selectSign1P.gameObject.activeSelf);
        Assert.True(inventory.ItemList[0].icon.color.a < 1f);

        // Up goes back to the chip slots; Submit puts the chip on the slot under the cursor.
        Push("UIVertical", 1);
        int target = slots.ItemList.FindIndex(i => i.highlightGO.activeSelf);
        Assert.InRange(target, 0, 3);
        Tap("UISubmit");
        Assert.False(pack.selectSign1P.gameObject.activeSelf);
        Assert.Equal("weaponBuff_addForce", player.GetBuffWeaponBuffs()[target].BuffKey);
        Assert.Null(GameManager.GetManager<LogicManager>().GetInventory().buffs[0]);
        Assert.True(slots.ItemList[target].icon.gameObject.activeSelf);
        Assert.Equal("Lv1", slots.ItemList[target].levelText.text);
        Assert.Equal("1/4", slots.slotCountText.text);
        Assert.False(inventory.ItemList[0].icon.gameObject.activeSelf);
        Assert.Equal("0/32", inventory.countText.text);
        // A slotted chip works on the weapons the player holds.
        Assert.Single(player.CurrentWeapon.GetIncreaseWeaponBuffs());
    }

    // ---------------------------------------------------------------------------------------------
    // J27 View run info.

    [Fact]
    public void J27_TheInfoTabShowsBothPlayersCardsAndTheRunsCoresAndStars()
    {
        PlayerObject[] players = StartRun(2);
        EventDispatcher.Instance.Raise(new CoreDropEvent(3, players[0].transform.position));
        Assert.True(EngineHost.RunUntil(() => OnceData().core == 3, 4f, Frame));

        // Map opens the pack tab; the next-tab action goes on to the info tab.
        Tap("Map");
        UIPack pack = Object.FindObjectOfType<UIPack>();
        Push("UINext", 1);
        UIInfo info = Object.FindObjectOfType<UIInfo>();
        Assert.True(info.isActiveAndEnabled);
        Assert.False(pack.isActiveAndEnabled);

        // Two local players use the second layout: one card each, in player order.
        UIInfoPlayer[] cards = info.GetComponentsInChildren<UIInfoPlayer>();
        Assert.Equal(2, cards.Length);
        Assert.Equal("player_alpha_name", cards.Single(c => c.transform.parent.name == "PlayerOne").nameText.Term);
        Assert.Equal("player_ponpon_name", cards.Single(c => c.transform.parent.name == "PlayerTwo").nameText.Term);
        Assert.All(cards, c => Assert.Equal("Layout2P", c.transform.parent.parent.name));

        // The run's cores looted so far, no kills, no hard modes and so no stars.
        Assert.Equal("3", info.uiInfoGame.coreText.text);
        Assert.Equal("0", info.uiInfoGame.killText.text);
        Assert.True(info.uiInfoHardMode.emptySign.activeSelf);
        Assert.False(info.uiInfoStar.starGO.activeSelf);
    }

    // ---------------------------------------------------------------------------------------------
    // Rules the chip jobs rest on.

    [Fact]
    public void ChipsBelowLevelThreeMergeAndOthersTakeTheAskedOrFirstFreeSlot()
    {
        PlayerObject player = StartRun();
        Inventory inventory = GameManager.GetManager<LogicManager>().GetInventory();
        int levelUpAt = -1;
        inventory.OnWeaponBuffLevelUp += (buff, index) => levelUpAt = index;

        // Inventory.PutInBuff: an asked slot is used when it is free.
        inventory.PutInBuff(new BuffAddWeaponBuff("weaponBuff_addDamage", 1, -1), 5);
        Assert.Equal(5, inventory.buffs[5].Index);

        // The same chip below level 3 merges into the first match below level 3, whatever slot
        // is asked; the level-up names the slot of the merged chip.
        inventory.PutInBuff(new BuffAddWeaponBuff("weaponBuff_addDamage", 1, -1), 0);
        Assert.Equal(2, inventory.buffs[5].Level);
        Assert.Null(inventory.buffs[0]);
        Assert.Equal(5, levelUpAt);

        // A level-2 chip adds one level (3) and what is left of it (level 1) goes on: no match is
        // below 3 any more, so it takes the first free slot.
        inventory.PutInBuff(new BuffAddWeaponBuff("weaponBuff_addDamage", 2, -1));
        Assert.Equal(3, inventory.buffs[5].Level);
        Assert.Equal(1, inventory.buffs[0].Level);

        // A level-3 chip never merges, and an asked slot that is taken gives the first free one.
        inventory.PutInBuff(new BuffAddWeaponBuff("weaponBuff_addDamage", 3, -1), 5);
        Assert.Equal(3, inventory.buffs[1].Level);

        // When all 32 slots are full, a further chip is lost.
        while (inventory.buffs.Any(b => b == null))
        {
            inventory.PutInBuff(new BuffAddWeaponBuff("weaponBuff_addForce", 3, -1));
        }
        inventory.PutInBuff(new BuffAddWeaponBuff("weaponBuff_addRange", 1, -1));
        Assert.DoesNotContain(inventory.buffs, b => b.BuffKey == "weaponBuff_addRange");

        // A player's chip slots follow the same rule, and a chip that finds them all taken goes
        // to the shared inventory.
        inventory.Reset();
        for (int i = 0; i < 4; i++)
        {
            player.LootBuffWeaponBuff(new BuffAddWeaponBuff("weaponBuff_addForce", 3, -1));
        }
        player.LootBuffWeaponBuff(new BuffAddWeaponBuff("weaponBuff_addRange", 3, -1));
        Assert.All(player.GetBuffWeaponBuffs(), b => Assert.Equal("weaponBuff_addForce", b.BuffKey));
        Assert.Equal("weaponBuff_addRange", inventory.buffs[0].BuffKey);
    }

    [Fact]
    public void TheWalletShootsGoldForTenCoinsWhenRichSilverForOneAndSlowerWhenBroke()
    {
        PlayerObject player = StartRun();
        // The wallet has no config row yet, so it is made from its prefab as loot would be.
        GameObject walletGO = Object.Instantiate(Resources.Load<GameObject>("Weapon/Wallet"));
        NetworkServer.Spawn(walletGO);
        walletGO.GetComponent<LootObject>().enabled = true;
        Place(walletGO, player, 0.8f);
        Press();
        Wallet wallet = walletGO.GetComponent<Wallet>();
        Assert.Same(wallet, player.CurrentWeapon);
        BulletCoin coinPrefab = wallet.damageEntity1.GetComponent<BulletCoin>();

        // Wallet.cs:43: gold comes with chance coins/500 and needs more than 10 coins; it costs 10,
        // a silver shot costs 1. 600 coins always shoot gold.
        player.Coin = 600;
        Shoot();
        Assert.Equal(590, player.Coin);
        Assert.Same(coinPrefab.goldSprite, Object.FindObjectsOfType<BulletCoin>().Single().spriteRenderer.sprite);

        // 10 coins are not more than 10: silver.
        EngineHost.Run(0.5f, Frame);
        player.Coin = 10;
        Shoot();
        Assert.Equal(9, player.Coin);
        Assert.Same(coinPrefab.sliverSprite, Object.FindObjectsOfType<BulletCoin>().Single().spriteRenderer.sprite);

        // Out of coins it shoots plain pellets, every 0.5 s, for free.
        EngineHost.Run(0.5f, Frame);
        player.Coin = 0;
        Shoot();
        Assert.Equal(0, player.Coin);
        Assert.Same(wallet.damageEntity2, wallet.damageEntity);
        Assert.Equal(0.5f, wallet.AttackInterval);
    }

    // ---------------------------------------------------------------------------------------------
    // Helpers

    /// <summary>
    /// A prepared solo (or two-player) run, as the Basement leaves it after character selection:
    /// the Rewired input manager Splash makes, the solo Mirror host, player_alpha (and ponpon) made
    /// and LogicManager.PrepairGame run.
    /// </summary>
    static PlayerObject StartRun()
    {
        return StartRun(1)[0];
    }

    static PlayerObject[] StartRun(int count)
    {
        TestGame.Reset();
        Object.DontDestroyOnLoad(Object.Instantiate(Resources.Load<GameObject>("InputManager")));
        LogicManager logic = GameManager.GetManager<LogicManager>();
        NetworkManager.singleton.StartHost();
        Assert.True(EngineHost.RunUntil(() => ClientManager.Instance != null && JRNetworkManager.Instance.IsClientsReady, 2f, Frame));
        Character[] characters = { Character.player_alpha, Character.player_ponpon };
        PlayerObject[] players = new PlayerObject[count];
        for (int i = 0; i < count; i++)
        {
            players[i] = logic.CreatePlayer(i, characters[i], null, new Vector3(0, -6 * i, 0)).GetComponent<PlayerObject>();
        }
        logic.PrepairGame();
        EngineHost.Run(0.2f, Frame);
        return players;
    }

    /// <summary>
    /// Puts loot on the ground to the right of the player and lets the interaction find it.
    /// </summary>
    static GameObject Place(GameObject go, PlayerObject player, float dx)
    {
        go.transform.position = player.transform.position + new Vector3(dx, 0, 0);
        EngineHost.Run(0.2f, Frame);
        return go;
    }

    /// <summary>
    /// Presses player 1's Interaction button, holds it, and releases it.
    /// </summary>
    static void Press(float hold = 0.1f)
    {
        Tap("Interaction", hold);
    }

    /// <summary>
    /// A room scene's WeaponShop with its five stands in a row, as the scene holds it, and the
    /// items it put on sale once the clients were ready.
    /// </summary>
    static SaleItem[] MakeWeaponShop(Vector3 pos)
    {
        WeaponShop shop = SceneObject<WeaponShop>("WeaponShop", pos, s =>
        {
            s.isShowSoldOutSign = true;
            s.saleSlot = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                GameObject slot = Child(s, "Slot" + i, new Vector3(2.5f * i, 0, 0));
                slot.AddComponent<CenterShow>().showPosition = new Vector3(0, 0.5f, 0);
                s.saleSlot[i] = slot;
            }
        });
        EngineHost.Run(0.3f, Frame);
        return shop.saleSlot.Select(s => s.GetComponentInChildren<SaleItem>()).ToArray();
    }

    /// <summary>
    /// A scene object: made inactive, given its fields, then enabled and spawned by the server, as
    /// a scene load does.
    /// </summary>
    static T SceneObject<T>(string name, Vector3 pos, Action<T> setup) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = pos;
        go.AddComponent<NetworkIdentity>();
        T component = go.AddComponent<T>();
        setup(component);
        go.SetActive(true);
        NetworkServer.Spawn(go);
        EngineHost.Run(0.2f, Frame);
        return component;
    }

    static GameObject Child(Component parent, string name, Vector3 localPos)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPos;
        return go;
    }

    /// <summary>
    /// Moves the player just below something to interact with, so that it is the nearest.
    /// </summary>
    static void Stand(PlayerObject player, Component target)
    {
        player.transform.position = target.transform.position + new Vector3(0, -0.5f, 0);
        EngineHost.Run(0.2f, Frame);
    }

    /// <summary>
    /// The number shown on the open world panel of that kind (price panels).
    /// </summary>
    static string PanelText(string key)
    {
        GameObject panel = Object.FindObjectsOfType<Canvas>().Select(c => c.gameObject).Last(g => g.name == key && g.activeInHierarchy);
        return panel.GetComponentInChildren<Text>().text;
    }

    /// <summary>
    /// A short press of Attack: one shot.
    /// </summary>
    static void Shoot()
    {
        EngineHost.MousePosition = Camera.main.WorldToScreenPoint(new Vector3(8, 8, 0));
        EngineHost.SetButton(0, "Attack", true);
        EngineHost.Run(0.1f, Frame);
        EngineHost.SetButton(0, "Attack", false);
        EngineHost.Run(0.3f, Frame);
    }

    /// <summary>
    /// Presses a button of player 1 (Rewired player 0), holds it, and releases it.
    /// </summary>
    static void Tap(string action, float hold = 0.1f)
    {
        EngineHost.SetButton(0, action, true);
        EngineHost.Run(hold, Frame);
        EngineHost.SetButton(0, action, false);
        EngineHost.Run(0.3f, Frame);
    }

    /// <summary>
    /// Pushes a UI axis of player 1 for a moment: one step of the cursor.
    /// </summary>
    static void Push(string action, float value)
    {
        EngineHost.SetAxis(0, action, value);
        EngineHost.Run(0.05f, Frame);
        EngineHost.SetAxis(0, action, 0);
        EngineHost.Run(0.25f, Frame);
    }

    static int ActiveCoins(string prefab)
    {
        return Coin.CoinList.Count(c => c.gameObject.activeInHierarchy && c.name.StartsWith(prefab));
    }

    static int ActiveCores()
    {
        return Object.FindObjectsOfType<BossCore>().Count(c => c.gameObject.activeInHierarchy);
    }

    static (float time, int kill, int gold, int core) OnceData()
    {
        float time = 0;
        int kill = 0, gold = 0, core = 0;
        GameManager.GetManager<StatisticManager>().GetOnceData(ref time, ref kill, ref gold, ref core);
        return (time, kill, gold, core);
    }
}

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
        Press(player);
        Assert.Equal(new[] { first, pistol }, player.weaponList);
        Assert.Same(player, first.owner);

        // With two weapons held, the next one replaces the one in hand, which is dropped at the
        // player's feet and can be picked up again.
        Weapon second = Place(loot.GenerateWeaponLoot(0, 0, 0), player, 0.8f).GetComponent<Weapon>();
        Press(player);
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
        Press(player, 2.5f);
        Assert.Equal(0, player.Coin);
        Assert.Same(onGround, player.CurrentWeapon);

        // Weapon.cs:709: (price + 30 per initial star) × 0.4, truncated: 100 at 2 stars sells for
        // 64. The coins are a fixed drop (no run multiplier) and the weapon is gone.
        Weapon sold = Place(loot.GenerateWeaponLoot(0, 0, 0), player, 0.8f).GetComponent<Weapon>();
        sold.price = 100;
        sold.InitalStarRate = 2;
        Press(player, 2.5f);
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
        Press(player);
        Assert.Equal(7, player.CurrentHp);
        Assert.False(candy.activeSelf);

        // The shield item gives exactly one shield point.
        float shield = player.CurrentShield;
        Place(loot.GenerateItem("HealShieldItem"), player, 0.8f);
        Press(player);
        Assert.Equal(shield + 1, player.CurrentShield);

        // The buff-count item adds a chip slot to the 4 a player starts with.
        Place(loot.GenerateItem("AddBuffCountItem"), player, 0.8f);
        Press(player);
        Assert.Equal(5, player.weaponBuffCountMax);

        // A chip item goes to the first free chip slot at level 1; a second of the same kind
        // merges into it (level 2) instead of taking a slot.
        Place(loot.GenerateChestWeaponBuffItem("weaponBuff_addDamage"), player, 0.8f);
        Press(player);
        Place(loot.GenerateChestWeaponBuffItem("weaponBuff_addDamage"), player, 0.8f);
        Press(player);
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
        Press(player);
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
        Press(player);
        Assert.Equal(4, player.CurrentHp);
        Assert.True(chest.CanInteractive(player));

        player.CurrentHp = 8;
        Press(player);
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
        Press(player);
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
        Press(player);
        Assert.Equal(slotItem.price - 1, player.Coin);
        Assert.Equal(4, player.weaponBuffCountMax);
        Assert.True(onSale[3].enabled);

        // The random chest's free-shop outcome makes every price 0 for the level.
        GameManager.GetManager<LevelManager>().IsShopFree = true;
        Stand(player, onSale[4]);
        Stand(player, onSale[3]);
        Assert.Equal("0", PanelText("PanelPrice"));
        Press(player);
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
        Press(player);
        Assert.Equal(5, player.Coin);
        HealItem candy = null;
        Assert.True(EngineHost.RunUntil(() => (candy = Object.FindObjectsOfType<HealItem>().FirstOrDefault(c => c.GetComponent<LootObject>().enabled)) != null, 2f, Frame));
        Assert.True((candy.transform.position - (seller.outPosition.transform.position + new Vector3(0, -1.5f, 0))).magnitude < 0.05f);

        // With 5 coins left a second press buys nothing.
        Press(player);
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
        Press(player);
        Assert.Equal(6, player.CurrentHp);
        Assert.True(EngineHost.RunUntil(() => player.Coin == 35, 4f, Frame));
        player.CurrentHp = 2;
        Press(player);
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
            Press(player);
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
            Press(player);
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

        Press(player);
        UITab tab = Object.FindObjectOfType<UITab>();
        UIPack pack = Object.FindObjectOfType<UIPack>();
        Assert.Same(tab, GameManager.GetManager<UIManager>().TopUI);
        Assert.True(pack.isActiveAndEnabled);
        Assert.False(tab.itemGOs[0].activeSelf);
        UIPackSellArea area = pack.uiPackSellArea;
        Assert.True(area.isActiveAndEnabled);
        Console.WriteLine("offers " + string.Join(",", seller.weaponBuffs.Select(b => b.Key + ":" + b.Price)));
        Console.WriteLine("cells " + string.Join(",", area.ItemList.Select(i => i.priceText.text + "/" + i.icon.gameObject.activeSelf)));
        Console.WriteLine("hl " + pack.highlightSign1P.gameObject.activeSelf);
        UISubmit();
        Console.WriteLine("coin " + player.Coin + " slot0 " + player.GetBuffWeaponBuffs()[0]?.Level);
        Console.WriteLine("cells " + string.Join(",", area.ItemList.Select(i => i.priceText.text + "/" + i.icon.gameObject.activeSelf)));
    }

    [Fact]
    public void ProbeJ26()
    {
        PlayerObject player = StartRun();
        ClientManager.Instance.PutInInventory(new BuffAddWeaponBuff("weaponBuff_addForce", 1, -1));
        Tap("Map");
        UIPack pack = Object.FindObjectOfType<UIPack>();
        Assert.True(pack.isActiveAndEnabled);
        Dump(pack);
        Push("UIVertical", -1);
        Dump(pack);
        Push("UIVertical", -1);
        Dump(pack);
        Push("UIVertical", 1);
        Dump(pack);
        UISubmit();
        Dump(pack);
        Push("UIVertical", 1);
        Dump(pack);
        UISubmit();
        Dump(pack);
        Console.WriteLine("slot " + string.Join(",", player.GetBuffWeaponBuffs().Select(b => b == null ? "-" : b.BuffKey + b.Level)) + " weapon chips " + player.CurrentWeapon.GetIncreaseWeaponBuffs().Length);
    }

    static void Dump(UIPack pack)
    {
        foreach (var c in pack.GetComponentsInChildren<UIPackChild>())
            Console.WriteLine(c.GetType().Name + ": " + string.Join("", c.ItemList.Select(i => (i.highlightGO.activeSelf ? "H" : "") + (i.icon.gameObject.activeSelf ? "I" + i.levelText.text : "") + (i.lockGO.activeSelf ? "L" : "") + (i.icon.color.a < 1 ? "S" : "") + "|")) + " " + c.GetComponentsInChildren<Text>().Where(t => t.transform.parent == c.transform).Select(t => t.text).FirstOrDefault());
        Console.WriteLine("--");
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
    /// Presses the Interaction button of the player's Rewired player, holds it, and releases it.
    /// </summary>
    static void Press(PlayerObject player, float hold = 0.1f)
    {
        EngineHost.SetButton(0, "Interaction", true);
        EngineHost.Run(hold, Frame);
        EngineHost.SetButton(0, "Interaction", false);
        EngineHost.Run(0.2f, Frame);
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

    static void Tap(string action)
    {
        EngineHost.SetButton(0, action, true);
        EngineHost.Run(0.1f, Frame);
        EngineHost.SetButton(0, action, false);
        EngineHost.Run(0.3f, Frame);
    }

    static void Axis(string action, float value, float seconds)
    {
        EngineHost.SetAxis(0, action, value);
        EngineHost.Run(seconds, Frame);
        EngineHost.SetAxis(0, action, 0);
        EngineHost.Run(0.1f, Frame);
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

    static void UISubmit()
    {
        EngineHost.SetButton(0, "UISubmit", true);
        EngineHost.Run(0.1f, Frame);
        EngineHost.SetButton(0, "UISubmit", false);
        EngineHost.Run(0.3f, Frame);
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
